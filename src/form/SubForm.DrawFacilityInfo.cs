/*
 * Draws the body of a sub-window once per frame, and type_ picks which window. Type 16 is a paged
 * facility-information window. The page kind comes from buildInfoPages_[page_], and page_ and
 * scrollValue_ choose what is shown. Type 22 is a facility-strengthening result that is animated
 * by frame_. Any other type is passed to _draw2. Every branch first calls DrawWindow and places
 * everything from the rectangle array it returns. The pages read shared state filled elsewhere:
 * chipModel_, the optional mapchip_ and its building, list1_, list3_, ary1_–ary3_ and apdat_.
 * Touch areas are registered with surface.GameView.AddTouch.
 */
using java.lang;
using java.util;

using bririlin.unity.graph;
using bririlin.unity.ui;

using main;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		//************************************************
		private void _draw_2( bririlin.unity.ui.Graphics g )
		{
			// Facility information. When chipModel_.Check(0x4000) is set (hasInfo), the window
			// gets page arrows and a page counter, and the overview page shows the quality/charge
			// table. building stays null when mapchip_ is null, as when viewing a model that has
			// not been placed.
			if ( type_==16 ){
				int upkeep=chipModel_.upkeep_;
				bool hasInfo=chipModel_.Check(0x4000);
				game.Building building=null;
				if ( mapchip_!=null ){
					building=mapchip_.GetBuilding();
				}
				int wndFlag=WNDFLAG_BOX;
				string title="施設情報";
				if ( hasInfo ){
					wndFlag|=WNDFLAG_LEFT_ARW|WNDFLAG_RIGHT_ARW;
					// The counter is one-based. For example, page_ 1 with four entries in
					// buildInfoPages_ appends " 2/4".
					title+=" "+(page_+1)+"/"+buildInfoPages_.Length;
				}
				// On the program-selection page in mode_ 1, the title is replaced by the setting
				// name and the list position, e.g. select_ 0 of five entries gives "1/5".
				if (  buildInfoPages_[ page_ ]==2 ){
					if ( mode_==1 ){
						title=chipModel_.specialSettingName_+" "+(select_+1)+"/"+list1_.Length;
					}
				}
				int location=24;
				int IMG_LOCATION=21;
				int[] wnd=DrawWindow( g,218,186, title,8,location,IMG_LOCATION, 80,wndFlag );
				int x=wnd[WNDRET_BOX_LEFT]+10;
				int y=GetBoxHeaderY( wnd[WNDRET_BOX_TOP] );
				// The switch is on the page kind stored in buildInfoPages_, not on page_, so that
				// array decides which pages exist and in what order.
				switch ( buildInfoPages_[ page_ ] ){
					case 0:
	// Overview page. The scroll runs over ary3_ one entry at a time: scrollValue_ 0 is the summary
	// screen, and any other value shows that ary3_ entry's location bonuses.
	DrawScroll( g, wnd,ary3_.Size(),1,0 );
	if ( scrollValue_==0 ){
		string name=chipModel_.name_;
		if ( mapchip_!=null ){
			name=mapchip_.GetModelAndBuildingName();
		}

		g.SetColor( Graphics.GetColorOfRGB(0,0,0) );
		g.DrawString( name, 120,y, 2 );
		int tx=x+70;
		// The name sits on the header line. The right-hand column restarts just under the box top,
		// and saveY remembers that start for placing the model picture.
		y=wnd[WNDRET_BOX_TOP]+7;
		y+=5;
		int saveY=y;
		int attraction=chipModel_.GetAttraction( true );
		// A placed building's stored attraction takes precedence. Otherwise the model value is
		// used, with the indoor flag from mapchip_, or true when nothing is placed.
		if ( building!=null ){
			attraction=building.attraction_;
		} else {
			attraction=chipModel_.GetAttraction( mapchip_!=null ? mapchip_.CheckIndoor() : true );
		}
		// The monthly upkeep row appears only for a positive upkeep and pushes later rows down by
		// 16.
		if ( upkeep>0 ){
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString( LF("10,,+1"), "維持/月", tx,y );
			g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
			g.DrawString( LF("10,,+1"), YEN("\\",upkeep), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
			y+=16;
		}
		if ( hasInfo ){
			y+=8;
			int vtab=tx+TYPE_MOOD_TOP10;
			// right is the table width: from tx-2 to 10 px inside the box's right edge, plus 5.
			int right=wnd[WNDRET_BOX_RIGHT]-10-(tx-2)+5;

			int headerHeight=TYPE_SAVE_OR_PHOTO;
			//罫線
			g.SetColor( Graphics.GetColorOfRGB( 206,187,153 ) );
			g.DrawRect( tx-5,y+12+1,right-1+2, 16 );
			g.DrawRect( tx-5,y+12+1+16,right-1+2, 16 );
			g.DrawRect( tx+TYPE_LODGING_GROUP_LIST,y-3,31,headerHeight-1 );
			g.DrawRect( tx+TYPE_LODGING_GROUP_LIST+31,y-3,right-67,headerHeight-1 );
			//基本
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString( LF("10,,+1"), "品質", vtab+14,y, 2 );
			g.DrawString( LF("10,,+1"), "料金", vtab+28+(wnd[WNDRET_BOX_RIGHT]-10-(vtab+28))/2+2,y, 2 );
			y+=16;
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString( LF("10,,+1"), "基本", tx,y );
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString( LF("10,,+1"), ""+chipModel_.GetInitialQuality(), vtab+28-2,y, 4 );
			g.DrawString( LF("10,,+1"), YEN("\\",chipModel_.GetInitialCharge()), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
			y+=16;
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString( LF("10,,+1"), "ﾎﾞｰﾅｽ", tx,y );
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			// Bonus values come from the building when one exists, otherwise from the model's
			// extra quality and charge fields.
			g.DrawString( LF("10,,+1"), ""+(building!=null ? building.GetQualityBonus() : chipModel_.extraQuality_), vtab+28-2,y, 4 );
			g.DrawString( LF("10,,+1"), YEN("\\",(building!=null ? building.GetChargeBonus() : chipModel_.extraCharge_)), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
			y+=16+4;
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString( LF("10,,+1"), "合計", tx,y );
			// Totals are the model's values, replaced by the building's when the facility is
			// placed on the map.
			int quality=chipModel_.GetQuality();
			int charge=chipModel_.GetCharge();
			if ( mapchip_!=null ){
				quality=building.GetQuality();
				charge=building.GetCharge();
			}
			g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
			g.DrawString( LF("10,,+1"), ""+quality, vtab+28-2,y, 4 );
			g.DrawString( LF("10,,+1"), YEN("\\",charge), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString( LF("10,,+1"), "魅力", wnd[WNDRET_BOX_LEFT]+10,y );
			// Zero attraction is shown as "--" rather than as a number image.
			if ( attraction==0 ){
				g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
				g.DrawString( LF("10,,+1"), "--", tx-13,y, 4 );
			} else {
				apdat_.DrawNumImage( g,74, ""+attraction, tx-13,y, 0, 4 );
			}
			y+=16;
		}

		// The hasInfo block always moves y down, so this branch runs exactly when hasInfo is
		// false. The model is then centred in a full-width clip. With the table, the model sits at
		// the left in a 64-px clip.
		int vman=x+2;
		if ( saveY==y || !hasInfo ){
			vman=wnd[WNDRET_BOX_LEFT]+(wnd[WNDRET_BOX_RIGHT]-wnd[WNDRET_BOX_LEFT])/2-22;

			int addH=0;
			// This is the same condition as the bottom attraction/energy bar drawn later. Without
			// hasInfo that bar needs room, so the clip loses 18 px (81 becomes 63) and the picture
			// moves up by the same amount.
			if (
				chipModel_.GetAttraction( true )>0 ||
				chipModel_.GetEnergy( true )>0 ||
				chipModel_.type_==1
			){
				if ( !hasInfo ){
					addH=18;
				}
			}
			g.SetClip( 0f,saveY-5-2, 240f, 81-addH );
			saveY-=addH;
		} else {
			g.SetClip( x-2,saveY-5-2, 64, 81 );
		}
		//マップモデル
		y=saveY-5+12;
		// The model is shifted sideways by the difference of its two sizes. For example,
		// GetWidthNum 3 and GetHeightNum 1 give heightNum 2 and widthNum 0, so cxx = vman -
		// (-2)*22/2 = vman+22.
		int heightNum=chipModel_.GetWidthNum()-1;
		int widthNum=chipModel_.GetHeightNum()-1;
		// The model's own frame, clamped to at least 0, is used unless the facility is placed, in
		// which case the map chip's current frame replaces it.
		int frame=AppData.ClampMin( chipModel_.frame_,0 );
		if ( mapchip_!=null ){
			frame=mapchip_.GetFrame();
		}
		int cxx=vman-(widthNum-heightNum)*22/2;
		int cxy=y+TYPE_DICTIONARY;
		data.ItemData specialSettingItem=null;
		if ( building!=null && building.specialSetting_!=-1 ){
			specialSettingItem=apdat_.itemData_[ building.specialSetting_ ];
		}
		// Model id 138 goes through DrawTheater with the building's special-setting item id, or
		// -1. Every other model uses DrawChipModel, and for model type 0 the building's first
		// human is also drawn.
		if ( chipModel_.id_==138 ){
			apdat_.DrawTheater( g,cxx, cxy, true, frame, true, specialSettingItem==null ? -1 : specialSettingItem.id_, loopCounter_ );
		} else {
			apdat_.DrawChipModel( g, chipModel_, cxx, cxy, true, frame, true );
			if ( mapchip_!=null && mapchip_.GetModelType()==0 ){
				game.Building b=mapchip_.GetBuilding();
				if ( b.humans_.Size()>0 ){
					game.Human human=(game.Human)b.humans_.FirstElement();
					int[] node=chipModel_.nodes_[0];
					// The human's position adds node elements 2 and 5 to x and 3 and 6 to y.
					// Element 8 is passed through unchanged.
					apdat_.DrawHuman( g,cxx+node[2]+node[5],cxy+node[3]+node[6],node[8], 0,1, human.GetCharacter() );
				}
			}
		}
		// The clip is cleared before the bottom bar and the footer text, which lie outside the
		// picture area.
		g.ClearClip();

		if (
			chipModel_.GetAttraction( true )>0 ||
			chipModel_.GetEnergy( true )>0 ||
			chipModel_.type_==1
		){
			// The bar appears only without hasInfo, because with hasInfo the attraction already
			// appears in the table.
			if ( !hasInfo ){
				int bl=wnd[WNDRET_BOX_LEFT]+10;
				int br=wnd[WNDRET_BOX_RIGHT]-10;
				int by=wnd[WNDRET_BOX_BOTTOM]-TYPE_THEATER_DICTIONARY;
				g.SetColor( Graphics.GetColorOfRGB( 206,187,153 ) );
				g.DrawRect( bl,by-3,br-bl-1, 16 );
				g.DrawRect( 120,by-3,0, 16 );
				g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
				g.DrawString( LF("10,,+1"), "魅力", bl+10,by );
				apdat_.DrawNumImage( g,74, ":",attraction, "", 110,by, 0, 4 );
				g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
				g.DrawString( LF("10,,+1"), "活力", 130, by );
				int energy=0;
				// Energy is the model value when nothing is placed. For model type 1 it is
				// mapchip_.exchange_, drawn without the ":" prefix. Otherwise it is the model
				// value for the chip's indoor flag.
				if ( mapchip_==null ){
					energy=chipModel_.GetEnergy( true );
				} else if ( chipModel_.type_==1 ){
					energy=mapchip_.exchange_;
				} else {
					energy=chipModel_.GetEnergy( mapchip_.CheckIndoor() );
				}
				apdat_.DrawNumImage( g,98, chipModel_.type_==1 ? "" : ":",energy, "", br-10,by, 0, 4 );
			}
		}

		int footerY=wnd[WNDRET_BOX_BOTTOM]-5-28-2;
		// With the table present, the explanation starts 16 px lower and gets 12 px of height
		// instead of 28.
		if ( hasInfo ){
			footerY+=16;
		}
		// When link_ is false, a red warning that the facility cannot be reached from the entrance
		// replaces the explanation.
		if ( link_ ){
			int h=28;
			if ( hasInfo ){
				h=12;
			}
			TextLayout.Draw( g, chipModel_.explain_, (float)(wnd[WNDRET_BOX_LEFT]+8),(float)footerY,
				wnd[WNDRET_BOX_RIGHT]-wnd[WNDRET_BOX_LEFT]-16,(float)h,
				Graphics.GetColorOfRGB( 60,100,200 ),
				4,0);
		} else {
			TextLayout.Draw( g, "出入り口から辿りつけません", (float)( wnd[WNDRET_BOX_LEFT]+8 ),(float)footerY,
				wnd[WNDRET_BOX_RIGHT]-wnd[WNDRET_BOX_LEFT]-16, (float)( 28 ),
				Graphics.GetColorOfRGB( 255,0,0 ),
				4,2 );
		}

		y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );
		// The item-use command and its touch area (id 2) appear only for a placed facility with
		// hasInfo.
		if ( mapchip_!=null ){
			string command=null;
			if ( hasInfo ){
				command="決定ｷｰでｱｲﾃﾑを使う";
			}
			if ( command!=null ){
				g.SetColor( Graphics.GetColorOfRGB(0,0,0) );
				int[] res=DrawCommand( g,command, 120,y, 2,true,1,true );
				surface.GameView.AddTouch( g,2, res[0],res[1],res[2],res[3] );
			}
		}
	} else {
		// Scrolled view: the ary3_ entry is an int[] of bonusData_ indices for this location. The
		// rank graphic is moved 20 px right when Jp() is false.
		int[] properties=(int[])ary3_.ElementAt( scrollValue_ );

		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		g.DrawString( LF(",-5"), "立地", x,y );
		g.DrawString( LF(",+20"), "ランク", x+TYPE_INDUSTRY_SELECT,y );
		int tx=x+24+6;
		if ( Jp() ){
			apdat_.resCom_.DrawSeb( g,tx,y, 108,building.locationRank_ );
		} else {
			apdat_.resCom_.DrawSeb( g,tx+20,y, 108,building.locationRank_ );
		}
		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		g.DrawString( "魅力", wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
		y=wnd[WNDRET_BOX_TOP]+7;
		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );

		if ( properties.Length==0 ){
			g.DrawString( "何の変哲もない立地です", x,y );
		}
		for ( int i=0;i<properties.Length;++i ){
			data.BonusData bonusData=apdat_.bonusData_[ properties[i] ];
			int tmpy=y;
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.DrawString2( LF("10,,+1"), bonusData.name_, x,y );
			g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
			// A bonus with no explanation shows its speck_[2] value with a "+" sign instead.
			if ( StringEx.Length( bonusData.explain_ )==0 ){
				g.DrawString2( LF("10,,+1"), "+"+bonusData.speck_[2], wnd[WNDRET_BOX_RIGHT]-10,tmpy, 4 );
			} else {
				g.DrawString2( LF("10,,+1"), bonusData.explain_, wnd[WNDRET_BOX_RIGHT]-10,tmpy, 4 );
			}

			y+=16;
			g.SetColor( Graphics.GetColorOfRGB( 206,187,153 ) );
			// A divider follows each entry, 3 px above the next row's y.
			g.DrawLine( wnd[WNDRET_BOX_LEFT]+2,y-3, wnd[WNDRET_BOX_RIGHT]-3,y-3, 1 );
		}

		y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );

		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		apdat_.resCom_.DrawSeb( g,x,(y+1), 76,6 );
		g.DrawString( "発生している立地効果", x+20,y );
	}
				break;
			case 2:
{
//モデル 演目選択
	data.ItemData settingItem=null;
	if ( 
		mode_==0 &&
		building.specialSetting_!=-1
	){
		settingItem=apdat_.itemData_[ building.specialSetting_ ];
	}
	if ( 
		mode_==1 &&
		list1_[ select_ ]!=-1
	){
		settingItem=apdat_.itemData_[ list1_[ select_ ] ];
	}
	g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
	g.DrawString( chipModel_.specialSettingName_, wnd[WNDRET_BOX_LEFT]+5,y );
	string str=settingItem==null ? "未設定" : settingItem.name_;
	if ( mode_==1 ){
		int tx=wnd[WNDRET_BOX_LEFT]+5+24+10;
		// In mode_ 1 the value gets a command frame and touch id 2 so it can be selected.
		int[] res=DrawCommand( g,"",tx,y, wnd[WNDRET_BOX_RIGHT]-10-tx,2,true,true );
		surface.GameView.AddTouch( g,2, res[0],res[1],res[2],res[3] );
		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
		g.DrawString( str, 130,y, 2 );
	} else {
		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
		g.DrawString( str, 130,y, 2 );
	}

	int vx1=wnd[WNDRET_BOX_LEFT]+2+10;
	int vx2=wnd[WNDRET_BOX_RIGHT]-2-10;
	int vy1=wnd[WNDRET_BOX_TOP]+2+10;
	int vy2=wnd[WNDRET_BOX_TOP]+65;
	g.SetColor( Graphics.GetColorOfRGB(0,0,0) );
	g.FillRect( vx1-1,vy1-1, vx2-vx1+2,vy2-vy1+2 );
	// Each row of the preview gets a colour eased from the start to the end value over h rows.
	// Blue stays at 237, so only red and green change.
	for ( int my=vy1 ;my<vy2 ;my++ ){	//グラデーション
		int h=vy2-vy1;
		int my2=my-vy1;
		int r=Graph.Easing( 76,TYPE_SAVE_OR_PHOTO, h,my2, 0 );
		int g2=Graph.Easing( 57,172, h,my2, 0 );
		int b=Graph.Easing( 237,237, h,my2, 0 );
		g.SetColor( Graphics.GetColorOfRGB(r,g2,b) );
		g.DrawLine( vx1,my, vx2-1,my, 1 );
	}
	g.SetClip( vx1,vy1, vx2-vx1,vy2-vy1 );
	// The theater preview is centred in the gradient box and moved 8 right and 10 down for model
	// 138. It uses building.frame_ and the shown setting.
	int vman=vx1+(vx2-vx1)/2-22;
	int vman2=vy2-21+5;

	if ( chipModel_.id_==138 ){
		vman+=8;
		vman2+=10;
	}
	apdat_.DrawTheater( g,vman,vman2, true, building.frame_, true, settingItem==null ? -1 : settingItem.id_, loopCounter_ );

	g.ClearClip();
//アイテム選択
	y=vy2+8;
	if ( settingItem!=null ){
		// The selected item's explanation is formatted together with its price.
		TextLayout.Draw( g, LT( settingItem.explain_, YEN( settingItem.specialSettingPrice_ ) ),
			wnd[WNDRET_BOX_LEFT]+10,y,
			wnd[WNDRET_BOX_RIGHT]-10-(wnd[WNDRET_BOX_LEFT]+10),
			28,
			Graphics.GetColorOfRGB( 30,30,30 ),
			4,2
		);
	}

	y=wnd[WNDRET_BOX_BOTTOM]-5-12;
	g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
	if ( settingItem!=null && mode_==1 ){
		// The duplicate check runs only when the item's data_[0][0] is nonzero. It then scans
		// every building in map 0's table for model 138 and flags any other theater that already
		// uses this setting.
		int itemId=settingItem.data_[0][0];
		bool ngFlag=false;
		if ( itemId!=0 ){
			java.util.Vector theaters=apdat_.maps_[ 0 ].modelTable_[ 138 ];
			for ( int i=0;i<theaters.Size() ;++i ){
				game.Building building2=(game.Building)theaters.ElementAt(i);
				if ( 
					building2!=building &&
					building2.specialSetting_==settingItem.id_
				){
					ngFlag=true;
				}
			}
		}
		// Exactly one status line appears: settable, already the current program, or set in
		// another theater.
		if ( !ngFlag ){
			if ( building.specialSetting_!=settingItem.id_ ){
				g.DrawString( "設定出来ます", 120,y, 2 );
			} else {
				g.DrawString( "現在の演目です", 120,y, 2 );
			}
		} else {
			g.DrawString( "他のｼｱﾀｰで設定済み", 120,y, 2 );
		}
	}

	y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );
	// mode_ 0 offers a touchable command (id 2) to change the program. mode_ 1 shows a plain hint
	// to confirm.
	if ( mode_==0 ){
		g.SetColor( Graphics.GetColorOfRGB(0,0,0) );
		int[] res=DrawCommand( g,"決定ｷｰで演目の変更", 120,y, 2,true,1,true );
		surface.GameView.AddTouch( g,2, res[0],res[1],res[2],res[3] );
	} else {
		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		g.DrawString( "決定ｷｰで演目を設定", 120,y, 2 );
	}
}
				break;
			case 3:
//客の得意不得意
	DrawScroll( g, wnd,ary2_.Size(),1,0 );
	if ( scrollValue_==0 ){
		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
		g.DrawString( "相性によって品質と料金が更にｱｯﾌﾟ", 120,y, 2 );
		y=wnd[WNDRET_BOX_TOP]+7+18;
		// There is one row per GENDER_SEPARATE_LIST group, labelled with the area of its first
		// entry. Columns k come from GetEvenlyDivisionArea, with column 0 labelled male and the
		// others female.
		for ( int j=0;j<data.AffinityData.GENDER_SEPARATE_LIST.Length ;++j ){
			data.AffinityData affinityData=apdat_.affinityData_[ data.AffinityData.GENDER_SEPARATE_LIST[j][0] ];
			int vy=y+4+j*20;
			g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
			g.DrawString( LF("10,-4,+1"), apdat_.areaData_[ affinityData.area_ ].name_, x,vy );
			for ( int k=0;k<data.AffinityData.GENDER_SEPARATE_LIST[j].Length ;++k ){
				affinityData=apdat_.affinityData_[ data.AffinityData.GENDER_SEPARATE_LIST[j][k] ];
				int[] x2=apdat_.GetEvenlyDivisionArea( x+29,wnd[WNDRET_BOX_RIGHT]-10, 10,k,2 );
				int width=x2[1]-x2[0];
				if ( j==0 ){
					g.SetColor( Graphics.GetColorOfRGB( EVENT_EXPL_CRUISEPLAN_TO,255,240 ) );
					// The column backgrounds are filled once, on row 0, tall enough for every row:
					// (rows-1)*20+15, e.g. 55 px for three rows.
					g.FillRect( x2[0],vy-2, width, ( data.AffinityData.GENDER_SEPARATE_LIST.Length-1 )*20+15 );
					if ( k==0 ){
						g.SetColor( Graphics.GetColorOfRGB( 0,0,255 ) );
						string str="男性";
						g.DrawString( str, x2[0]+width/2,vy-18, 2 );
					} else {
						g.SetColor( Graphics.GetColorOfRGB( 255,0,0 ) );
						string str="女性";
						g.DrawString( str, x2[0]+width/2,vy-18, 2 );
					}
				}
				// Dots are affinity/5, with the building's extra on top, capped at 10. For
				// example, model 23 and building 34 give base_ 4 and up 2, so dots 0–3 are dark
				// and dots 4–5 are light.
				int base_=chipModel_.affinities_[ affinityData.id_ ]/5;
				int up=0;
				if ( building!=null ){
					up=building.affinities_[ affinityData.id_ ]/5-base_;
				}
				int idx=vy-1;
				int dotNum=AppData.ClampMax( base_+up, 10 );
				for ( int l=0;l<dotNum ;++l ){
					// Two dots share each 14-px cell. Even dots also draw the cell background, and
					// dot+l%2 picks the left or right half sprite.
					int x3=x2[0]+l/2*14;
					if ( l%2==0 ){
						apdat_.resCom_.DrawSeb( g, x3,idx+1, 76,0/*LightA*/ );
					}
					int dot=2/*Dark*/;
					if ( l>=base_ ){
						dot=4/*Light*/;
					}
					apdat_.resCom_.DrawSeb( g, x3,idx+1, 76,dot+l%2 );
				}
			}
		}
		y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );
		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		apdat_.resCom_.DrawSeb( g,x,(y+1), 76,1 );
		g.DrawString( "基本の相性", x+20,y );
		apdat_.resCom_.DrawSeb( g,140,(y+1), 76,6 );
		g.DrawString( "ボーナス", 160,y );
	} else {
		//施設の影響
		int[] influences=(int[])ary2_.ElementAt( scrollValue_ );

		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
		g.DrawString( chipModel_.name_+LT(" と "), x,y );

		y=wnd[WNDRET_BOX_TOP]+7;
		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );

		if ( influences.Length==0 ){
			g.DrawString( "影響のある物は周囲にありません", x,y );
		}
		for ( int i=0;i<influences.Length;++i ){
			data.BonusData influenceData=apdat_.bonusData_[ influences[i] ];
			int tmpy=y;
			if ( influenceData.aroundFacility_.Length>1 ){
				// The explanation is centred vertically across the facility lines. For n>1 lines
				// it moves down by (max(n-2,0)*16+12)/2, e.g. 14 px for three lines.
				tmpy+=(AppData.ClampMin( influenceData.aroundFacility_.Length-2, 0 )*16+12)/2;
			}
			g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
			g.DrawString2( LF("10,,+1"), influenceData.explain_, wnd[WNDRET_BOX_RIGHT]-10,tmpy, 4 );

			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			for ( int j=0;j<influenceData.aroundFacility_.Length;++j ){
				int facilityId=influenceData.aroundFacility_[j][0];
				// If this model is not among the bonus's facilities_ but appears as a surrounding
				// facility, the name shown is facilities_[0] instead.
				if (
					AppData.SearchInteger( influenceData.facilities_,
						chipModel_.id_
					)==-1 &&
					facilityId==chipModel_.id_
				){
					facilityId=influenceData.facilities_[0];
				}
				// Counts above 1 get an "x" suffix. Every line except the last ends with the
				// joining word.
				g.DrawString( LF("10,,+1"), apdat_.chipModels_[ facilityId ].name_+(influenceData.aroundFacility_[j][1]>1 ? "x"+influenceData.aroundFacility_[j][1] : "")+(j<influenceData.aroundFacility_.Length-1 ? LT(" と") : ""), x,y );
				y+=16;
			}

			g.SetColor( Graphics.GetColorOfRGB( 206,187,153 ) );
			g.DrawLine( wnd[WNDRET_BOX_LEFT]+2,y-3, wnd[WNDRET_BOX_RIGHT]-3,y-3, 1 );
		}

		y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );

		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		apdat_.resCom_.DrawSeb( g,x,(y+1), 76,6 );
		g.DrawString( "発生している施設の影響効果", x+20,y );
	}
				break;
			case 4:
//利用客の履歴
	g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
	g.DrawString( "利用客の履歴", x,y );
	g.DrawString( LF("-1,+20"), "満足", wnd[WNDRET_BOX_RIGHT]-80,y, 4 );
	g.DrawString( "料金", wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
	
	DrawScroll( g, wnd, ary1_.Size(), 6 );
	y=wnd[WNDRET_BOX_TOP]+7;
	for ( int i=scrollValue_ ;i<scrollValue_+6 ;++i ){
		if ( i>=ary1_.Size() ){break;}
		int[] human=(int[])ary1_.ElementAt(i);
		if ( human.Length==1 ){//年月
			g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
			g.FillRect( x-1,y-1, wnd[WNDRET_BOX_RIGHT]-10-x+2, 14 );
			g.SetColor( Graphics.GetColorOfRGB( 255,255,255 ) );
			g.DrawString( LF("10,,+1"), LT("<0>月",human[0]+1), x+6,y );
		} else {
			int motion=0;
			apdat_.DrawHuman( g,x+6,y+12, 0,0,1, apdat_.characters_[ human[0] ], motion );
			g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
			g.DrawString( LF("10,,+1"), apdat_.characters_[ human[0] ].name_, x+15,y );
			if ( human[2]!=-1 ){
				g.DrawString( LF("10,,+1"), LT("<0>P",human[2]), wnd[WNDRET_BOX_RIGHT]-80,y, 4 );
			}
			if ( human[1]!=-1 ){
				g.DrawString( LF("10,,+1"), YEN(human[1]), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
			}
		}
		y+=16;
	}
	y=wnd[WNDRET_BOX_BOTTOM]-21;
	g.SetColor( Graphics.GetColorOfRGB( 133,207,242 ) );
	g.DrawLine( wnd[WNDRET_BOX_LEFT]+2,y, wnd[WNDRET_BOX_RIGHT]-3,y, 1 );
	y+=4;
	int total=0;
	int total2=0;
	int count=0;
	// Totals run over all entries regardless of scroll and skip headers. count includes visitors
	// whose values are -1.
	for ( int i=0;i<ary1_.Size() ;++i ){
		int[] human=(int[])ary1_.ElementAt(i);
		if ( human.Length<=1 ){
			continue;
		}
		if ( human[1]!=-1 ){
			total+=human[1];	//金額
		}
		if ( human[2]!=-1 ){
			total2+=human[2];	//満足
		}
		count++;
	}
	g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
	g.DrawString( "合計", x,y );
	g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
	g.DrawString( LT("",count), x+60,y, 4 );
	g.DrawString( LT("",total2), wnd[WNDRET_BOX_RIGHT]-80,y, 4 );
	g.DrawString( YEN(total), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );

	y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );
	g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
	g.DrawString( "過去最高記録", x,y );
	g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
	// The footer shows the building's best quality and charge records.
	g.DrawString( LT("<0>P",building.highestQuality_), wnd[WNDRET_BOX_RIGHT]-80,y, 4 );
	g.DrawString( YEN((long)building.highestCharge_), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
				break;
			case 5:
//使用アイテム
	g.SetColor( Graphics.GetColorOfRGB( 0,0,0 ) );
	g.DrawString( "使用アイテム", x+20,y );
	g.DrawString( "回数", wnd[WNDRET_BOX_RIGHT]-10,y, 4 );

	DrawScroll( g, wnd, list1_.Length, 7 );
	y=wnd[WNDRET_BOX_TOP]+7;
	for ( int i=scrollValue_ ;i<scrollValue_+7 ;++i ){
		if ( i>=list1_.Length ){break;}
		int itemId=list1_[i];
		data.ItemData lineData=apdat_.itemData_[ itemId ];
		g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
		g.DrawString( LF("10,,+1"), lineData.name_, x+20,y );
		g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
		g.DrawString( LF("10,,+1"), LT("<0>個",chipModel_.itemUseNum_[ itemId ]), wnd[WNDRET_BOX_RIGHT]-10,y, 4 );
		g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
		apdat_.DrawIcon( g, x,(y-3), lineData.icon_ );
		y+=16;
	}
	y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );
	g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
	g.DrawString( "この施設に使用したｱｲﾃﾑの履歴", 120,y, 2 );
				break;
		}
	} else if ( type_==22 ){
		// Strengthening result. page_ 0 animates the item's effect on charge and quality. Any
		// other page animates affinity or attraction gains described by ary1_.
		int[] wnd=DrawWindow( g,218,186, "施設の強化",8,24,21, 80,WNDFLAG_BOX );
		int x=wnd[WNDRET_BOX_LEFT]+10;
		int y=GetBoxHeaderY( wnd[WNDRET_BOX_TOP] );
		g.SetColor( Graphics.GetColorOfRGB(0,0,0) );
		g.DrawString( item_.name_, 120,y, 2 );
		x=wnd[WNDRET_BOX_LEFT]+10;
		y=wnd[WNDRET_BOX_TOP]+7;
		switch ( page_ ){
			case 0:
{	int tx=x+70;
	y+=5;
	int saveY=y;
	// noEffect stays true only when ary1_ is empty and every list1_ entry is zero.
	bool noEffect=ary1_.Size()==0;
	for ( int i=0;i<list1_.Length ;++i ){
		if ( list1_[i]!=0 ){
			noEffect=false;
			break;
		}
	}
	int vman=wnd[WNDRET_BOX_LEFT]+(wnd[WNDRET_BOX_RIGHT]-wnd[WNDRET_BOX_LEFT])/2-22;
	g.SetClip( 0f,saveY-2+5, 240f, 69f );
	//マップモデル
	y=saveY+5;
	int heightNum=chipModel_.GetWidthNum()-1;
	int widthNum=chipModel_.GetHeightNum()-1;
	int frame=AppData.ClampMin( chipModel_.frame_,0 );
	if ( mapchip_!=null ){
		frame=mapchip_.GetFrame();
	}
	int cxx=vman-(widthNum-heightNum)*22/2;
	int cxy=y+TYPE_COUNTRY_LIST;
	// One-tile models are lifted 10 px and two-tile models 5 px.
	if (
		chipModel_.GetWidthNum()*chipModel_.GetHeightNum()==1
	){
		cxy-=10;
	}
	if (
		chipModel_.GetWidthNum()*chipModel_.GetHeightNum()==2
	){
		cxy-=5;
	}
	if ( chipModel_.id_==138 ){
		apdat_.DrawTheater( g,cxx, cxy, true, frame, true, mapchip_!=null ? mapchip_.GetBuilding().specialSetting_ : -1, loopCounter_ );
	} else {
		apdat_.DrawChipModel( g, chipModel_, cxx, cxy, true, frame, true );
	}
	//エフェクト
	if ( 0<=frame_ && frame_<=TYPE_PEOPLE ){
		// The item icon falls along an eased path and blinks. From frame 29 up to
		// TYPE_CRUISE_PLAN_CHANGE it is skipped whenever (frame_-27)%4 is 0, e.g. on frames 31 and
		// 35.
		if ( !( 29<=frame_ && (frame_-29+2)%4==0 && frame_<TYPE_CRUISE_PLAN_CHANGE ) ){
			apdat_.DrawIcon( g, 112,
				y+Graph.Easing( -10,TYPE_SPSET_LIST, 30, frame_, TYPE_GUIDEBOOK )-8,
				item_.icon_ );
		}
	}
	// The effect animation uses sprite 63 for no effect and 62 otherwise, and holds on its last
	// frame.
	if ( TYPE_INDUSTRY_SELECT<=frame_ ){
		if ( noEffect ){
			apdat_.resCom_.DrawSeb( g,120,(y+TYPE_SPSET_LIST-4+12),
				63
				,AppData.ClampMax( frame_-TYPE_INDUSTRY_SELECT,apdat_.resCom_.seb[ 63 ].GetMaxFrame()-1 ) );
		} else {
			apdat_.resCom_.DrawSeb( g,120,(y+TYPE_SPSET_LIST),
				62
				,AppData.ClampMax( frame_-TYPE_INDUSTRY_SELECT,apdat_.resCom_.seb[ 62 ].GetMaxFrame()-1 ) );
		}
	}

	g.ClearClip();

	y=wnd[WNDRET_BOX_BOTTOM]-5-TYPE_LODGING_GROUP_LIST;
	tx=x+TYPE_SORT_MENU;
	string[] labels=new string[]{ "料金", "品質" };
	// list3_[0..1] hold the old charge and quality and list3_[2..3] the new ones. list1_[0..1]
	// hold the changes, with charge in yen.
	int[] oldValues=new int[]{ list3_[0], list3_[1] };
	int[] newValues=new int[]{ list3_[2], list3_[3] };
	for ( int i=0;i<labels.Length ;++i ){
		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		g.DrawString( labels[i], tx,y );
		// Before TYPE_SPSET_LIST frames have passed, the old value stays and the change blinks,
		// visible when subFrame%14 is 6–13. After that, the old value and the change scroll up
		// inside a 12-px clip while the new value rises from 14 px below and stops.
		if ( TYPE_INDUSTRY_RESULT<=frame_ && list1_[i]!=0 ){
			int subFrame=frame_-TYPE_INDUSTRY_RESULT;
			string diff=i==0 ? YEN( list1_[i],"",false ) : JString.ValueOf( list1_[i] );
			if ( list1_[i]>=0 ){
				diff="+"+diff;
			}
			if ( subFrame<TYPE_SPSET_LIST && subFrame%14>=6 ){
				g.SetColor( Graphics.GetColorOfRGB( 0,0,255 ) );
				if ( list1_[i]<0 ){
					g.SetColor( Graphics.GetColorOfRGB( 255,0,0 ) );
				}
				g.DrawString( diff, wnd[WNDRET_BOX_RIGHT]-10-TYPE_SORT_MENU+10,y );
			}
			if ( subFrame<TYPE_SPSET_LIST ){
				g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
				g.DrawString( i==0 ? YEN( oldValues[i] ) : JString.ValueOf( oldValues[i] )+"  ", wnd[WNDRET_BOX_RIGHT]-10-TYPE_SORT_MENU,y, 4 );
			} else {
				subFrame-=TYPE_SPSET_LIST;
				g.SetClip( 0f,y, 240f,12f );
				g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
				g.DrawString( i==0 ? YEN( oldValues[i] ) : JString.ValueOf( oldValues[i] )+"  ", wnd[WNDRET_BOX_RIGHT]-10-TYPE_SORT_MENU,y-subFrame, 4 );
				g.SetColor( Graphics.GetColorOfRGB( 0,0,255 ) );
				if ( list1_[i]<0 ){
					g.SetColor( Graphics.GetColorOfRGB( 255,0,0 ) );
				}
				g.DrawString( diff, wnd[WNDRET_BOX_RIGHT]-10-TYPE_SORT_MENU+10,y-subFrame );
				g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
				g.DrawString( i==0 ? YEN( newValues[i] ) : JString.ValueOf( newValues[i] )+"  ", wnd[WNDRET_BOX_RIGHT]-10-TYPE_SORT_MENU,y+AppData.ClampMin( 14-subFrame,0 ), 4 );
				g.ClearClip();
			}
		} else {
			g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
			g.DrawString( i==0 ? YEN( oldValues[i] ) : JString.ValueOf( oldValues[i] )+"  ", wnd[WNDRET_BOX_RIGHT]-10-TYPE_SORT_MENU,y, 4 );
		}
		y+=16;
	}

	y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );
	if ( noEffect ){
		if ( frame_>=TYPE_GUIDEBOOK ){
			g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
			g.DrawString( "効果がありませんでした…", 120,y, 2 );
			apdat_.resCom_.seb[8].Frame();
			apdat_.resCom_.seb[8].Draw( g, wnd[WNDRET_BOX_RIGHT]-5, wnd[WNDRET_BOTTOM]-5, apdat_.resCom_.img, -1 );
		}
	} else {
		if ( frame_>=97 ){
			// level adds charge change/100 to quality change/2. For example, +300 charge and +2
			// quality give 3+1=4, which selects the middle message. Any negative change selects
			// the drop message.
			int level=0;
			level+=list1_[0]/100;
			level+=list1_[1]/2;
			string message="";
			if ( list1_[0]!=0 && list1_[1]!=0 ){
				message=LT("品質と料金が");
			} else if ( list1_[0]!=0 ){
				message=LT("料金が");
			} else if ( list1_[1]!=0 ){
				message=LT("品質が");
			}
			if ( list1_[0]<0 || list1_[1]<0 ){
				message+=LT("ﾀﾞｳﾝ…");
			} else if ( level<=2 ){
				message+=LT("少しｱｯﾌﾟしました");
			} else if ( level<=4 ){
				message+=LT("ｱｯﾌﾟしました!!");
			} else {
				message+=LT("大幅にｱｯﾌﾟしました!!");
			}
			g.SetColor( Graphics.GetColorOfRGB( 30,30,30 ) );
			g.DrawString( message, 120,y, 2 );
		}
		// The marker sprite appears from frame 103, after the message that starts at 97.
		if ( frame_>=103 ){
			apdat_.resCom_.seb[8].Frame();
			apdat_.resCom_.seb[8].Draw( g, wnd[WNDRET_BOX_RIGHT]-5, wnd[WNDRET_BOTTOM]-5, apdat_.resCom_.img, -1 );
		}
	}
}
				break;
			default:
{
	// ary1_[0] is a boxed kind and ary1_[1] an int[][]. For kind 3 its rows are (affinity id,
	// amount); for kind 6, influences[0][1] is the attraction bonus.
	int kind=((JInteger)ary1_.ElementAt(0)).IntValue();
	int[][] influences=(int[][])ary1_.ElementAt(1);
	if ( kind==3 ){
		y=wnd[WNDRET_BOX_TOP]+7+18;
		for ( int j=0;j<data.AffinityData.GENDER_SEPARATE_LIST.Length ;++j ){
			data.AffinityData affinityData=apdat_.affinityData_[ data.AffinityData.GENDER_SEPARATE_LIST[j][0] ];
			int vy=y+4+j*20;
			g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
			g.DrawString( LF("10,-4,+1"), apdat_.areaData_[ affinityData.area_ ].name_, x,vy );
			for ( int k=0;k<data.AffinityData.GENDER_SEPARATE_LIST[j].Length ;++k ){
				affinityData=apdat_.affinityData_[ data.AffinityData.GENDER_SEPARATE_LIST[j][k] ];
				int[] x2=apdat_.GetEvenlyDivisionArea( x+29,wnd[WNDRET_BOX_RIGHT]-10, 10,k,2 );
				int width=x2[1]-x2[0];
				if ( j==0 ){
					g.SetColor( Graphics.GetColorOfRGB( EVENT_EXPL_CRUISEPLAN_TO,255,240 ) );
					g.FillRect( x2[0],vy-2, width, ( data.AffinityData.GENDER_SEPARATE_LIST.Length-1 )*20+15 );
					string str;
					if ( k==0 ){
						g.SetColor( Graphics.GetColorOfRGB( 0,0,255 ) );
						str="男性";
					} else {
						g.SetColor( Graphics.GetColorOfRGB( 255,0,0 ) );
						str="女性";
					}
					g.DrawString( str, x2[0]+width/2,vy-18, 2 );
				}
				int base_=chipModel_.affinities_[ affinityData.id_ ]/5;
				int up=0;
				// -99 marks an affinity this result does not touch. With duplicate ids, the last
				// matching row wins.
				int influence=-99;
				for ( int l=0;l<influences.Length;++l ){
					if ( influences[l][0]==affinityData.id_ ){
						influence=influences[l][1];
					}
				}
				bool use=false;
				int idx=vy-1;
				// For an affected cell, base_ is 0 until TYPE_SPSET_LIST, so no dots show.
				// Meanwhile the gain blinks; after that, the recomputed dots slide up from 14 px
				// below inside a 13-px clip.
				if ( influence!=-99 ){
					int frametmp=frame_;

					//+10表示
					if ( frametmp<TYPE_SPSET_LIST && frametmp%14>=6 ){
						// For example, affinity 23 with influence 10 gives 33/5-23/5 = 6-4, shown
						// as "+2".
						int testInfluence=( chipModel_.affinities_[ affinityData.id_ ]+influence )/5-base_;
						g.SetColor( Graphics.GetColorOfRGB( 0,0,255 ) );
						g.DrawString( "+"+testInfluence, x2[1],vy+2-1, 4 );
					}

					//表現演出
					if ( frametmp>=TYPE_SPSET_LIST ){
						frametmp-=TYPE_SPSET_LIST;
						g.SetClip( 0f,idx, 240f, 13f );
						use=true;
						base_=(chipModel_.affinities_[ affinityData.id_ ]+influence)/5;
						idx+=AppData.ClampMin( 14-frametmp,0 );
					} else {
						base_=0;
					}
				}
				int dotNum=AppData.ClampMax( base_+up, 10 );
				for ( int l=0;l<dotNum ;++l ){
					int x3=x2[0]+l/2*14;
					if ( l%2==0 ){
						apdat_.resCom_.DrawSeb( g, x3,idx+1, 76,0/*LightA*/ );
					}
					int dot=2/*Dark*/;
					if ( l>=base_ ){
						dot=4/*Light*/;
					}
					apdat_.resCom_.DrawSeb( g, x3,idx+1, 76,dot+l%2 );
				}
				// The clip is cleared only when this cell set one.
				if ( use ){
					g.ClearClip();
				}
			}
		}
	} else if ( kind==6 ){
		// Kind 6 shows the model, then rolls the attraction number from the old value up to the
		// old value plus bonus, using the same blink-then-scroll timing.
		int bonus=influences[0][1];
		y+=5;
		int saveY=y;
		int vman=wnd[WNDRET_BOX_LEFT]+(wnd[WNDRET_BOX_RIGHT]-wnd[WNDRET_BOX_LEFT])/2-22;
		g.SetClip( 0f,saveY-2+5, 240f, 69f );
		//施設の外観を描写
		y=saveY+5;
		int heightNum=chipModel_.GetWidthNum()-1;
		int widthNum=chipModel_.GetHeightNum()-1;
		int frame=AppData.ClampMin( chipModel_.frame_,0 );
		if ( mapchip_!=null ){
			frame=mapchip_.GetFrame();
		}
		apdat_.DrawChipModel( g, chipModel_, vman-(widthNum-heightNum)*22/2, y+TYPE_DICTIONARY, true, frame, true );
		g.ClearClip();
		y=wnd[WNDRET_BOX_BOTTOM]-5-16-6;
		int x3=90;
		int x4=130;
		g.SetColor( Graphics.GetColorOfRGB( 60,100,200 ) );
		g.DrawString( "魅力", x3,y, 4 );
		string idx=":"+bonus;
		if ( frame_<TYPE_SPSET_LIST && frame_%14>=6 ){
			apdat_.DrawNumImage( g,74, idx,x4+TYPE_SORT_MENU,y+1, 0 );
		}
		int forVanishY=AppData.ClampMin( frame_-TYPE_SPSET_LIST,0 );
		g.SetClip( 0f,y, 240f, 12f );
		apdat_.DrawNumImage( g,74, ""+chipModel_.GetAttraction( mapchip_==null ? true : mapchip_.CheckIndoor() ),
			x4,y+1-AppData.ClampMax(forVanishY,14),0 );
		apdat_.DrawNumImage( g,74, ""+( chipModel_.GetAttraction( mapchip_==null ? true : mapchip_.CheckIndoor() )+bonus ),
			x4,
			y+1+14-AppData.ClampMax(forVanishY,14),0 );
		g.ClearClip();
	}

	y=GetBoxFooterY( wnd[WNDRET_BOX_BOTTOM] );
	// From frame 60 the closing command appears. It shows "OK" when ary1_ holds only the two
	// entries read above, otherwise "more!!".
	if ( frame_>=60 ){
		g.SetColor( Graphics.GetColorOfRGB(30,30,30) );
		if ( ary1_.Size()-2<=0 ){
			DrawCommand( g,"了解", 120,y, 2,true,10,true );
		} else {
			DrawCommand( g,"さらに!!", 120,y, 2,true,10,true );
		}
	}
}
				break;
		}
		// This touch registration runs after both the type 16 and type 22 windows.
		surface.GameView.AddTouch( 2 );
	} else {
		// Window types other than 16 and 22 are drawn by _draw2.
		_draw2( g );
	}
}
		//************************************************
	}
}
