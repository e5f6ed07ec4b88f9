/*
 * Restores a saved game and provides the window, box and sprite drawing helpers used by the rest
 * of AppData. LoadGame records the chosen slot and persists system data first. It then reads that
 * slot's record into save_ and rebuilds game state from the numbered byte sections of save_.bins,
 * in an order where maps exist before map data and humans are attached, and every section is read
 * before the final DeserializeFinal passes. Repair passes then run over map 0, placing model 26 on
 * qualifying empty chips, resetting model 108 frames and adding edge models around indoor areas.
 * The drawing methods work from Seb sprite tables, and the shorter overloads forward defaults to
 * fuller ones.
 */
using System;
using java.util;
using java.io;
using java.lang;
using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using game;
using main;
using bririlin.unity.form;
using form;

//-------------------------------------------------------

namespace main{
//-------------------------------------------------------

public partial class AppData{

//-------------------------
//-------------------------

public void LoadGame(int slot, bool auto ){

    // Declared outside the try so the outer finally can close whichever store or stream is still
    // referenced if any step throws.
    RecordStore rs 		= null;
    ByteArrayInputStream bais = null;
    currentSaveSlot_		= slot;

    // The slot is written into system data before SaveSystem() is called, so that call sees the
    // slot being loaded.
    sysSave_.ints[10]	= slot;

    SaveSystem();

    try{
        rs 				= RecordStore.OpenRecordStore( 0 );
        // The record index depends on the slot and on whether this is an auto save. For example,
        // slot 0 reads record 1 for a normal save and record 3 for an auto save, and slot 1 reads
        // record 2 or 4.
        byte[] buffer	= RecordStore.ReadRecord( 0, ( auto ? 3 : 1 ) + slot );

        //セーブデータ通常グループ内のスロット内の配列
        save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);

        //save_の中にロードされる。
        save_.Load( buffer );

        // This overwrites whatever value index 10 held in the loaded data with 1.
        save_.ints[10] = 1;
    
        // NewData() runs after save_ is filled and before any of its sections are applied below.
        NewData();
        rs 				= null;
        JarInflater jarIn= null;


        //マップ初期化
        try{
            // Map construction happens while record store 1 is open and record 9 is wrapped in a
            // JarInflater. The inner finally closes both and nulls rs, so the outer finally does
            // not close store 1 a second time.
            rs 				= RecordStore.OpenRecordStore( 1 );
            jarIn			= new JarInflater(rs.ReadRecord( 9 ));
            maps_[0] 		= new Map(0);
            maps_[1] 			= null;
            // A second map is created only when save_.ints[42] is not -1. Otherwise maps_[1] stays
            // null, and the later map loops must skip it or find a flag other than 1 for it.
            if( save_.ints[42] != -1 ){
                maps_[1]		= new Map(1);
            }
        }finally{
            if( jarIn != null ){
                jarIn.Close();
            }
            jarIn			= null;
            if( rs != null ){
                rs.CloseRecordStore();
            }
            rs				= null;
        }
        
        // Section 14 is optional: an empty array leaves strTable_ empty. Its layout is an int
        // count followed by that many strings.
        strTable_ = new Vector();
        if( save_.bins[14].Length > 0 ){
            bais = new ByteArrayInputStream(save_.bins[14]);
            int strCount = StreamUtil.ReadInt(bais);
            for(int loop = 0; loop < strCount; loop++){
                strTable_.AddElement(StreamUtil.ReadString(bais));
            }
            bais.Close();
        }

        //スクリプトデータ初期化
        bais			= new ByteArrayInputStream( save_.bins[12] );
        popupScriptBuffer_ = new Vector();
        
        //ポップアップスクリプトのバッファをロード
        int count		= StreamUtil.ReadInt( bais );
        for( int i = 0; i < count; i ++ ){
            int[] data	= new int[ StreamUtil.ReadByte( bais ) ];
			
            for( int j = 0; j < data.Length; j ++ ){
                data[j]	= StreamUtil.ReadInt( bais );
            }
			
            int speed		= StreamUtil.ReadInt( bais );
            string text		= StreamUtil.ReadString( bais );
			
            // Each buffered entry is stored as object[]{int[], JInteger, string}, and readers of
            // popupScriptBuffer_ must cast in that order.
            popupScriptBuffer_.AddElement( new object[]{ data, new JInteger( speed ), text } );
        }
        
        bais.Close();
        
        //キャラクタ初期化
        characters_ = new Character[ characterSource_.Length ];
        
        for( int i = 0; i < characterSource_.Length; i ++ ){
            characters_[i] = new Character( i, characterSource_[i] );
        }
        // The array may be replaced by AdjustDataList. The section 4 read below depends on the
        // adjusted length, because no count is stored there.
        characters_		= (Character[])AdjustDataList( characters_, 1 );
        
        //キャラクタデータロード
        //4
        bais			= new ByteArrayInputStream( save_.bins[4] );
        
        // One Deserialize per character in array order. The saved data must have been written for
        // the same number of characters, or later reads go out of step.
        for( int i = 0; i < characters_.Length; i ++ ){
            characters_[i].Deserialize( bais );
        }
        bais.Close();
        
        //タスク
        //7
        bais			= new ByteArrayInputStream( save_.bins[7]) ;
		
        // Section 7 layout is an int count, then exactly 5 ints per task, each kept as an int[5].
        count			= StreamUtil.ReadInt( bais );
        customerTask_	= new Vector();
        for( int i = 0; i < count; i ++ ){
            int[] data	= new int[5];
			
            for( int j = 0; j < data.Length; j ++ ){
                data[j]		= StreamUtil.ReadInt( bais );
            }
			
            customerTask_.AddElement( data );
        }
		
        bais.Close();
        
        //マップロード
        //2
        bais			= new ByteArrayInputStream( save_.bins[2]) ;
		
        for( int i = 0; i < maps_.Length; i ++ ){
            // Section 2 holds one flag byte per map slot. Map data follows only when the flag is
            // 1, so a null maps_[1] needs a flag other than 1 to avoid a null call.
            sbyte flag	= StreamUtil.ReadByte( bais );
			
            if( flag == 1 ){
                maps_[i].Deserialize(bais);
            }
        }
		
        bais.Close();
        
        //人間ロード
        //3
        bais			= new ByteArrayInputStream( save_.bins[3]) ;
        // Humans are read as a flat list. The loop below then registers each one in its own map's
        // full list and in its per-type list, which requires h.map_ to be set and humans_ to have
        // an entry for h.type_.
        allHumans_		= DeserializeHumans(bais);
        bais.Close();
        
        for( int i = 0; i < allHumans_.Size(); i ++ ){
            Human h = (Human)allHumans_.ElementAt(i);
            h.map_.allHumans_.AddElement(h);
            h.map_.humans_[h.type_].AddElement(h);
        }
        
        //イベント状態ロード
        eventNum_		= new int[eventData_.Length];
        // eventNum_ is sized by eventData_. If the saved array is shorter, the trailing entries
        // stay 0; a longer saved array does not fit the copy.
        JSystem.Arraycopy( save_.pros[0].ints, 0, eventNum_, 0, save_.pros[0].ints.Length );
		
        //商品情報
        for( int i = 0; i < itemData_.Length; i ++ ){
            // Every item is reset first. Only the first min(count, itemData_.Length) items are
            // then read from section 5, so items missing from the save keep their NewGame() state.
            itemData_[i].NewGame();
        }
		
        bais			= new ByteArrayInputStream( save_.bins[5]) ;
        count			= StreamUtil.ReadInt( bais );
		
        for( int i = 0; i < count&& i < itemData_.Length; i ++ ){
            itemData_[i].Deserialize( bais );
        }
		
        bais.Close();
        
        //投資情報
        bais			= new ByteArrayInputStream( save_.bins[10]) ;
        count			= StreamUtil.ReadInt( bais );
		
        // Investments follow the same min(count, length) rule but are not reset first. Any saved
        // entries beyond investData_.Length are left unread in the stream.
        for( int i = 0; i < count&& i < investData_.Length; i ++ ){
            investData_[i].Deserialize( bais );
        }
		
        bais.Close();
        
        //イベント実行状態ロード
        delayEvents_				= new Vector();
        bais			= new ByteArrayInputStream( save_.bins[0] ) ;
        
        // Section 0 layout is an int count followed by that many serialized DelayEvent records,
        // each rebuilt into a fresh object.
        int delayCount 		= StreamUtil.ReadInt(bais);
        for(int i = 0; i < delayCount; i++){
            DelayEvent de	= new DelayEvent();
            de.Deserialize( bais );
            delayEvents_.AddElement(de);
        }
		
        bais.Close();

        //モデルフラグ
        haveChipModels_ = SbyteArrayToInt( save_.bins[1], chipModels_.Length );

        //記録情報
        bais			= new ByteArrayInputStream( save_.bins[6] );
        try{
            
            // 2 by 2 by 8 gives 32 longs. Any exception is swallowed, so a short or empty section
            // 6 leaves the unread entries as MakeArray created them and lets loading continue.
            recordReports_	= JTool.MakeArray<long[][][]>( new int[]{ 2, 2, 8 } );
           
            for( int mode = 0; mode < recordReports_.Length; mode ++ ){
                for( int column = 0; column < recordReports_[mode].Length; column ++ ){
                    for( int line = 0; line < recordReports_[mode][column].Length; line ++ ){
                        recordReports_[mode][column][line] = StreamUtil.ReadLong( bais );
                    }
                }
            }
        }catch( System.Exception ){
        }
        bais.Close();
        
        //モデルフラグ
        bais			= new ByteArrayInputStream( save_.bins[9] );
        
        // Null model slots consume no bytes. The saved section must therefore have been written
        // against the same pattern of null and non-null models.
        for( int i = 0; i < chipModels_.Length; i ++ ){
            if( chipModels_[i] != null ){
                chipModels_[i].Deserialize( bais );
            }
        }
		
        bais.Close();

        //検索事典登録
        bais			= new ByteArrayInputStream( save_.bins[15] );
        
        // Country (section 15) and area (section 16) records use the same skip-null rule as the
        // chip models above.
        for( int i = 0; i < countryData_.Length; i ++ ){
            if( countryData_[i] != null ){
                countryData_[i].Deserialize( bais );
            }
        }
		
        bais.Close();
     
        bais			= new ByteArrayInputStream( save_.bins[16] );
        
        for( int i = 0; i < areaData_.Length; i ++ ){
            if( areaData_[i] != null ){
                areaData_[i].Deserialize( bais );
            }
        }
		
        bais.Close();
        
        //宿泊履歴
        lodgingLog_ = new Vector();

        // Section 13 is optional. Its count is a single byte, followed by 4 ints per log entry.
        if(  save_.bins[13].Length > 0 ){
            bais		= new ByteArrayInputStream( save_.bins[13]) ;
            
            int logCount	= StreamUtil.ReadByte( bais );
            
            for( int i = 0; i < logCount; i ++ ){
                int[] rec	= new int[ 4 ];
				
                for( int j = 0; j < rec.Length; j ++ ){
                    rec[j]	= StreamUtil.ReadInt( bais );
                }
                
                lodgingLog_.AddElement( rec );
            }
            
            bais.Close();
        }
        //クルージング
        bais			= new ByteArrayInputStream( save_.bins[17]) ;
        // The cruise plan is a byte count followed by one byte per entry. An empty plan gives a
        // zero-length array.
        count			= StreamUtil.ReadByte( bais );
        cruisePlan_		= new int[count];
        for( int i = 0; i < cruisePlan_.Length; i ++ ){
            cruisePlan_[i]		= StreamUtil.ReadByte( bais );
        }
        bais.Close();
        
        //小旅行ロード
        bais		= new ByteArrayInputStream( save_.bins[18]);
        
        count 		= StreamUtil.ReadByte( bais );
        // The excursion count is one byte and is capped by excursionEventData_.Length, so entries
        // without a matching slot are not read.
        for( int i = 0; i < count&& i < excursionEventData_.Length; i ++ ){
            excursionEventData_[i].Deserialize(bais);
        }
        bais.Close();
        
        //試験
        
        bais		= new ByteArrayInputStream( save_.bins[11] );
        
        // Section 11 is read strictly in this order: 4 best ranks, 4 best scores, section, chara,
        // 4 scores, 4 maxima, 4 section counts, one record per examLog_ slot, a short count with
        // that many votes, and a 4 by 4 grid.
        greatestExamRank_		= new int[4];
        greatestExamScore_		= new int[4];
		
        for( int i = 0; i < greatestExamRank_.Length; i ++ ){
            greatestExamRank_[i]			= StreamUtil.ReadInt( bais );
        }
        for( int i = 0; i < greatestExamScore_.Length; i ++ ){
            greatestExamScore_[i]			= StreamUtil.ReadInt( bais );
        }
		
        examScore_			= new int[ 4 ];
        examMaxScore_		= new int[ 4 ];
        sectionCount_		= new int[ 4 ];
		
        examSection_		= StreamUtil.ReadInt( bais );
        examChara_			= StreamUtil.ReadInt( bais );
		
        for( int i = 0; i < examScore_.Length; i ++ ){
            examScore_[i]		= StreamUtil.ReadInt(bais);
        }
        for( int i = 0; i < examMaxScore_.Length; i ++ ){
            examMaxScore_[i]	= StreamUtil.ReadInt(bais);
        }
        for( int i = 0; i < sectionCount_.Length; i ++ ){
            sectionCount_[i]	= StreamUtil.ReadInt( bais );
        }

        //試験ログ
        for( int i = 0; i < examLog_.Length; i ++ ){
            examLog_[i] = new ExamLogRecord();
            examLog_[i].Deserialize( bais );
        }

        // Unlike the fixed-size arrays around it, the vote array takes its length from a short in
        // the stream.
        int examVoteCountNum = StreamUtil.ReadShort( bais );

        examVoteCount_ = new int[ examVoteCountNum ];
        for( int i = 0; i < examVoteCount_.Length; i ++ ){
        	examVoteCount_[i] = StreamUtil.ReadInt(bais);
        }

        sectionLatestExam_ = JTool.MakeArray<int[][]>( new int[]{ 4, 4 } );
		
        for( int i = 0; i < sectionLatestExam_.Length; i ++ ){
            for( int j = 0; j < sectionLatestExam_[i].Length; j ++ ){
                sectionLatestExam_[i][j] = StreamUtil.ReadInt(bais);
            }
        }

        bais.Close();

        //シアター
        ReviseTheater();
        
        //マップロード
        for( int i = 0; i < maps_.Length; i ++ ){
            if( maps_[i] != null ){
                maps_[i].DeserializeFinal();
            }
        }
        
        
        for( int i = 0; i < allHumans_.Size(); i ++ ){
            Human h = (Human)allHumans_.ElementAt(i);
            h.DeserializeFinal();
        }

        // An excursion model with state 1 that is not marked as owned and has no placed instance
        // on map 0 gets its ownership flag set to 1.
        if(    chipModels_[CHIP_EXCURSION].state_ == 1 && haveChipModels_[CHIP_EXCURSION] == 0
            && maps_[0].modelTable_[CHIP_EXCURSION].Size() == 0 ){

            haveChipModels_[CHIP_EXCURSION]	= 1;

        }
        
        Map map				= maps_[0];
        
        int openDeck					= map.GetOpenDeck();
        // The scan stops 2 cells from the low edges, 2 cells from the high y edge and 10 cells
        // from the high x edge, so those border cells are never filled.
        MapChip[][] mapchips			= map.deck_[map.GetOpenDeck()].mapchips_;
        
        for( int xi = 2; xi < mapchips.Length - 10; xi ++ ){
            for( int yi = 2; yi < mapchips[xi].Length - 2; yi ++ ){
                MapChip mapchip				= mapchips[xi][yi];
                if( mapchip == null ){
                    continue;
                }
                //歩道 + 空きチップ
                if(    mapchip.CheckOutdoor()
                    && mapchip.IsEmptyChip() ){
                    map.Build( 26, mapchip.deck_, mapchip.xi_, mapchip.yi_, true );
                }
            }
        }
        
        // Type 16 buildings are collected once here. They are used to keep an area on each deck
        // clear above such a building on the deck below.
        Building[] tops					= map.GetTypeMapChips( 16 );
        // This pass starts again at the open deck. On decks below the top one, outdoor chips are
        // skipped, so the outdoor cells filled above are not revisited.
        for( int i = openDeck; i < map.deck_.Length; i ++ ){
            Deck deck								= map.deck_[i];
            mapchips				= deck.mapchips_;
            for( int xi = 2; xi < mapchips.Length - 10; xi ++ ){
                for( int yi = 2; yi < mapchips[xi].Length - 2; yi ++ ){
                    MapChip mapchip				= mapchips[xi][yi];
                    if( mapchip == null || !mapchip.IsEmptyChip() ){
                        continue;
                    }
                    
                    //最上階は拡張ポイントより先なら対象外
                    //最上階でない場合は屋外は対象外
                    if( i == map.deck_.Length - 1 ){
                        if( deck.expandPoint_ < xi ){
                            continue;
                        }
                    }else if( mapchip.CheckOutdoor() ){
                        continue;
                    }
                    
                    //下の階の最上部の範囲には置かない
                    bool place = true;
                    if( openDeck < i ){
                        for( int topsIndex = 0; topsIndex < tops.Length; topsIndex ++ ){
                            if( tops[topsIndex].mapchip_.deck_ != ( i - 1 ) ){
                                continue;
                            }
						    
                            ChipModel model						= tops[topsIndex].model_;
                            // The blocked area starts at the building's far corner minus its size
                            // and one row further for the stairs. For example, a 2 by 3 building
                            // at xi 10, yi 8 gives x 9 and y 5, blocking xi 9 to 11 and yi 5 to 9
                            // on the deck above.
                            int x								= tops[topsIndex].mapchip_.xi_ - ( model.sizeWidth_ - 1 );
                            int y								= tops[topsIndex].mapchip_.yi_ - ( model.sizeHeight_ - 1 );
                            // -1は階段分
                            y --;
                            int sizeX							= 3;
                            int sizeZ							= 5;
                            if(    x <= mapchip.xi_ && mapchip.xi_ < x + sizeX
                              && (y) <= mapchip.yi_ && mapchip.yi_ < y + sizeZ ){
                                place = false;
                            }
                        }
                    }
                    
                    if( place ){
                        map.Build( 26, mapchip.deck_, mapchip.xi_, mapchip.yi_, true );
                    }
                }
            }
        }

        // For each building returned for 65536 whose model occupies a single cell, passes
        // CheckSpace for its frame and has an empty under-stack, model 26 frame 0 is added under
        // it.
        foreach( Building model in maps_[0].GetMapChips( 65536 )){
            ChipModel chipmodel					= model.model_;
            
            //立て看板はサイズが1*1なので、1個を置く判断を取る。
            if(    chipmodel != null
                   && chipmodel.sizeWidth_ * chipmodel.sizeHeight_ == 1 ){
                
                if(    chipmodel.CheckSpace( model.frame_ )
                   &&  model.mapchip_.GetUnderStackSize() == 0 ){
                    
                    model.mapchip_.AddUnderStack( 26, 0 );
                }
            }
        }
        
        //テレビ折りたたみ修復
        for( int i = openDeck; i < map.deck_.Length; i ++ ){
            mapchips		= map.deck_[i].mapchips_;
			
            for( int xi = 0; xi < mapchips.Length; xi ++ ){
                for( int yi = 0; yi < mapchips[xi].Length; yi ++ ){
                    if( mapchips[xi][yi] == null ){
                        continue;
                    }
                    MapChip mapchip		= mapchips[xi][yi];

                    if(    mapchip.GetModelId() != 108 ){
                        continue;
                    }
                    // A model 108 chip in frame 36 is kept only when the chip at yi + 1 is model
                    // 142 in frame 0. Otherwise it is set to frame 7 if nothing is stacked under
                    // it, or destroyed if something is.
                    if(    mapchip.GetFrame() == 36 ){
                        //下が折りたたまれたテレビじゃなければ通常状態にする
                        if(     mapchips[xi][yi + 1].GetModelId() != 142
                                || mapchips[xi][yi + 1].GetFrame() != 0 ){
                            if( mapchip.GetUnderStackSize() == 0 ){
                                mapchip.SetFrame( 7 );
                            }else{
                                map.Destruct( mapchip );
                            }
                        }
                        
                    }
                    
                    // Under-stack entries are short[]{model, frame}. Entries for model 108 frame
                    // 36 get frame 7 written into the returned array under the same neighbour
                    // test.
                    for( int headIndex = 0; headIndex < mapchip.GetUnderStackSize(); headIndex ++ ){
                        short[] head		= mapchip.GetUnderStack( headIndex );
			
                        if(    head[0] == 108 && head[1] == 36 ){
                            if(     mapchips[xi][yi + 1].GetModelId() != 142
                                    || mapchips[xi][yi + 1].GetFrame() != 0 ){
                                head[1]			= 7;
                            }
                        }
                    }
                }
            }
        }
        
        //ホテル・屋外の扉
        for( int deckIndex = openDeck; deckIndex < map.deck_.Length - 1; deckIndex ++ ){
        Deck deck						= map.deck_[deckIndex];
        mapchips		= map.deck_[deckIndex].mapchips_;
			
        for( int yi = deck.indoorTop_; yi <= deck.indoorBottom_; yi ++ ){
            MapChip mapchip1				= null;

            //-x
            mapchip1 		= mapchips[yi][deck.indoorLeft_ - 1];

            if( mapchip1 != null && mapchip1.GetModelId() != 108 ){
                map.Build( 108, mapchip1.deck_, mapchip1.xi_, mapchip1.yi_, true, 7 );
            }

            // Only on the open deck's bottom indoor row, model 11 frame 0 is added under an edge
            // chip whose under-stack is empty.
            if( deckIndex == openDeck
                    && yi == deck.indoorBottom_
                    && mapchip1 != null
                    && mapchip1.GetUnderStackSize() == 0 ){

                mapchip1.AddUnderStack( 11, 0 );
            }

            //+x

            mapchip1		= mapchips[yi][deck.indoorRight_ + 1];

            if( mapchip1 != null && mapchip1.GetModelId() != 108 ){
                map.Build( 108, mapchip1.deck_, mapchip1.xi_, mapchip1.yi_, true, 2 );
            }

            if( deckIndex == openDeck
                    && yi == deck.indoorBottom_
                    && mapchip1 != null
                    && mapchip1.GetUnderStackSize() == 0 ){

                mapchip1.AddUnderStack( 11, 0 );
            }
        }
    }

    }finally{
        // Each section stream is closed once it is read, so this closes only the stream that was
        // open when an exception occurred.
        if( bais != null ){
            bais.Close();
        }
        bais			= null;
        if( rs != null ){
            rs.CloseRecordStore();
        }
        rs				= null;
    }
    
    // ゴミ消去
    destructSmokes_.RemoveAllElements();
    
    // All section buffers are replaced with empty arrays after loading. save_ keeps its ints, pros
    // and other fields, but the raw section bytes are gone.
    for( int i = 0; i < save_.bins.Length; i ++ ){
        save_.bins[i]		= new byte[0];
    }
        
	}

//-------------------------
//-------------------------
//シアター周りの再設定
public void ReviseTheater(){
    // Bonus entries 44 through 49, six in all, are first set to state 1. One returns to 0 only if
    // its term script passes, no queued DelayEvent has its delay id, and, for entry 44 only, the
    // investment indexed by eventExec_[1][1] has state 0.
    for( int index = 44; index <= 49; index ++ ){
       
        BonusData data	= bonusData_[index];
        
        data.state_		= 1;
        
        //ターム条件を満たしていない時は次へ
        bool tf			= CheckTermScript( data.eventTerm_ );
        if( !tf ){
            continue;
        }
        
        int id			= GetDelayId( data.eventExec_ );
        bool hit		= false;
        for( int i = 0; i < delayEvents_.Size(); i ++ ){
            DelayEvent de	= (DelayEvent)delayEvents_.ElementAt(i);
            
            if( de.delayId_ == id ){
                  hit	= true;
                  break;
            }
        }
        
        //既に仕込み済なら次へ
        if( hit ){
                continue;
            }
        
        //目的の仕込みに行くはずだった投資が終わってないなら次へ
        if(    index ==  44
            && investData_[ data.eventExec_[ 1 ][ 1 ] ].state_ != 0){
            
            continue;
        }
        
        data.state_		= 0;
        
    }
}
//-------------------------
//-------------------------
//描画

    public void DrawWindow( Graphics g, int GWidth, int GHeight, int GTop, string T_S ){
        // The default text centre is 120, half of the fixed 240-pixel width used below.
        DrawWindow( g, GWidth, GHeight, GTop, T_S, 120 );
    }

    public void DrawWindow( Graphics g, int GWidth, int GHeight, int GTop, string T_S, int center ) {

        // Only the text before the last space is passed to TranslateText, and the suffix is kept
        // with its space. For example, "ABC 3" translates "ABC" and appends " 3", replacing the
        // text only when the translation differs.
        T_S			= Language.TranslateSoftLabel( T_S );
        //最後の空白文字より前を言語翻訳
        int last_space_index	= T_S.LastIndexOf( ' ' );
        if(last_space_index != -1){
            string tmp_pre	= StringEx.SubstringJ( T_S, 0, last_space_index );
            string tmp_pre_lang	= Language.TranslateText( tmp_pre, true );
            if( tmp_pre != tmp_pre_lang ){
                T_S		= tmp_pre_lang + StringEx.SubstringJ( T_S, last_space_index);
            }
        }
        
        Font font		= g.GetFont( null );
        
        // The window is centred in a fixed 240 by 240 area. For example, GWidth 200, GHeight 100
        // and GTop 0 give x 20 and y 70.
        int width		= 240;
        int height		= 240;
        
        int x			= width  / 2 - GWidth  / 2;
        int y			= height / 2 - GHeight / 2 + GTop;

        //枠線
        g.SetColor( Graphics.GetColorOfRGB( 0, 12, 95 ) );
        g.DrawRect( x - 1, y - 2, GWidth + 1 , GHeight + 2 );

        //ウィンドウ内部
        g.SetColor( Graphics.GetColorOfRGB( 184, 232, 254 ) );
        g.FillRect( x, y - 1, GWidth, GHeight );

        //タイトルバー
        g.SetColor( Graphics.GetColorOfRGB( 153, 204, 255 ) );
        g.DrawRect( x, y - 1, GWidth - 1, 17 );//17はレイアウト調整の為。
        // The title bar sprite is drawn at full scale, with its width limit set to GWidth - 2 so
        // it fits inside the frame.
        DrawSeb( g, x + 1, y, resCom_.seb[10], resCom_.img, 0, 1000, 1000, GWidth - 2, -1 );

        //内枠線
        g.SetColor( Graphics.GetColorOfRGB( 204, 237, 253 ) );
        // The inner frame starts 18 pixels down, just under the 17-pixel title bar outline.
        g.DrawRect( x, y - 1 + 18, GWidth - 1, GHeight - 18 );
        
        //影
        g.SetColor( Graphics.GetColorOfRGB( 151, 213, 243 ) );
        // A 1-pixel bottom line and right line drawn below and beside the body act as its shade.
        g.FillRect( x, y - 1 + GHeight, GWidth, 1 );
        g.FillRect( x + GWidth - 1, y - 1 + 18, 1, GHeight - 18 );
        
        //文字
        g.SetColor( Graphics.GetColorOfRGB( 245, 255, 241 ) );
        // The title text is centred on center, not on x, so a window moved off the middle of the
        // screen needs a matching center value. The baseline lands 2 pixels below y.
        g.DrawString( T_S, (float)center - font.StringWidthF( T_S ) / (float)2, (float)( height / 2 - GHeight / 2 - 1 + GTop + 3 ) );

    }
    
    public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2) {
        DrawBox( g, BoxX1, BoxY1, BoxX2, BoxY2, 0 );
    }
    
    public void DrawBox(Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head) {
        // The corner coordinates are turned into width and height. A second outline is drawn 1
        // pixel inside the first.
        int w		= BoxX2 - BoxX1;
        int h		= BoxY2 - BoxY1;
        
        //foundation
        g.SetColor( Graphics.GetColorOfRGB( 255, 255, 255 ) );
        g.FillRect( BoxX1, BoxY1, w, h);
        
        //frame
        g.SetColor( Graphics.GetColorOfRGB( 154, 220 , 252 ) );
        g.DrawRect( BoxX1 , BoxY1 , w - 1, h - 1);
        
        g.SetColor( Graphics.GetColorOfRGB( 133, 207 , 242 ) );
        g.DrawRect( BoxX1 + 1, BoxY1 + 1, w- 2 - 1 , h - 2 - 1 );
        
        //四つ角部分
        resCom_.seb[3].DrawFrame( g, BoxX1 , BoxY1, resCom_.img, head );
        // Corner frames head through head+3 go top-left, top-right, bottom-right, bottom-left,
        // each drawn at the exact corner point.
        resCom_.seb[3].DrawFrame( g, BoxX2, BoxY1, resCom_.img, head + 1 );
        resCom_.seb[3].DrawFrame( g, BoxX2, BoxY2, resCom_.img, head + 2 );
        resCom_.seb[3].DrawFrame( g, BoxX1, BoxY2, resCom_.img, head + 3 );
    }

    public void DrawFillArcRect( Graphics g, int x, int y, int w, int h, int r,
        int r0, int g0,  int b0,int r1, int g1, int b1 ){
        
        g.SetColor( Graphics.GetColorOfRGB( r1 , g1 , b1) );
        // The outer shape is filled in the second colour and then overdrawn 1 pixel inset in the
        // first. This leaves a 1-pixel border in the second colour, with the same corner radius
        // used for both.
        g.FillRoundRect( x , y , w , h , r );
        g.SetColor( Graphics.GetColorOfRGB( r0 , g0 , b0 ) );
        g.FillRoundRect( x + 1 , y + 1 , w - 2 , h - 2 , r );
    }

    public void DrawFillArcRect( Graphics g, int x, int y, int w, int h, int r, int color1, int color2){
        
        // The same two-pass border as the RGB overload, taking packed colour values instead.
        g.SetColor(color2);
        g.FillRoundRect( x , y , w , h , r );
        g.SetColor(color1);
        g.FillRoundRect( x + 1 , y + 1 , w - 2 , h - 2 , r );
    }
    
    //表示ボックス
    public void Draw3DBox( Graphics g, int offset_x, int offset_y, int width, int height, int [][] colors ){

        // colors rows hold RGB triples: 0 is the outline, 1 the fill, 2 the top and left
        // highlight, 3 the bottom and right shade. Each layer insets by 1 pixel per side. For
        // example, a 20 by 10 box gets a 16 by 6 fill at (x+2, y+2).
        int x			= offset_x;
        int y			= offset_y;
        int w			= width;
        int h			= height;
        
        //外枠線
        g.SetColor( Graphics.GetColorOfRGB( colors[0][0], colors[0][1], colors[0][2] ) );
        g.DrawRect( x ,y , w - 1 , h - 1);
        
        x				+= 1;
        y				+= 1;
        w				-= 2;
        h				-= 2;
        
        //左上線
        g.SetColor( Graphics.GetColorOfRGB( colors[2][0], colors[2][1], colors[2][2] ) );
        g.DrawLine( x, y, x + w - 1, y, 1 );
        g.DrawLine( x, y + 1, x, y + h - 2, 1 );
        
        //右下線
        g.SetColor( Graphics.GetColorOfRGB( colors[3][0], colors[3][1], colors[3][2] ) );
        g.DrawLine( x, y + h - 1, x + w - 1, y + h - 1, 1 );
        g.DrawLine( x + w - 1, y + 1, x + w - 1, y + h - 2, 1 );

        x				+= 1;
        y				+= 1;
        w				-= 2;
        h				-= 2;
        
        //地(塗りつぶす)
        g.SetColor( Graphics.GetColorOfRGB( colors[1][0], colors[1][1], colors[1][2] ) );
        g.FillRect( x, y, w, h );
    }
    
    //最前面のフォームかどうかを返す
    public bool IsTopForm( FormBase formBase){
        FormManager fm = FormManager.GetInstance();
        // Compared by reference against the form manager's current top form.
        return formBase == fm.GetTopForm();
    }

    public int DrawSeb( Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int w1000, int h1000 ){
        return DrawSeb( g, x, y, seb, imgs, frame, w1000, h1000, -1, -1 );
    }

    /// <summary>
    /// Sprite entries are indexed as follows: 1 is the image index, 2 and 3 the source position, 4
    /// and 5 the size, 6 and 7 the offset. The width and height sent to DrawImage are the limit
    /// times w1000 or h1000 over 1000, and the method returns the furthest right edge.
    /// </summary>
    public int DrawSeb( Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int w1000, int h1000, int maxWidth, int maxHeight ){

        //描画された右端の座標
        int rightX		= x;

        // Both factors are clamped to 0..1000. A zero factor draws nothing and returns x
        // unchanged.
        w1000			= Clamp( w1000, 0, 1000 );
        h1000			= Clamp( h1000, 0, 1000 );

        if( w1000 <= 0 || h1000 <= 0 ){
            return rightX;
        }

        //描画すべき画像・座標を全件ループ
        foreach( int[] spriteInfo in seb.GetSprites( frame ) ){
            	
            //指定がなければ画像のサイズを使う
            int maxW	= maxWidth;
            int maxH	= maxHeight;
				
            // A limit of -1 falls back to the sprite's own width or height.
            if( maxW == -1 ){
                maxW	= spriteInfo[ 4 ];
            }
            if( maxH == -1 ){
                maxH	= spriteInfo[ 5 ];
            }

            Image img	= imgs[ spriteInfo[ 1 ] ];

            g.DrawImage( img,
                    x + spriteInfo[ 6 ], y + spriteInfo[ 7 ],
                    spriteInfo[ 2 ], spriteInfo[ 3 ],
                    maxW * w1000 / 1000, maxH * h1000 / 1000
            );

            // 今のspriteInfoの最右端が、記憶した右端より右側であったら
            // 右端として記憶しておく
            int toRightX 	= x + spriteInfo[ 6 ] + maxW * w1000 / 1000;
            // For example, x 10, offset 5, width 40 and w1000 500 give an edge of 35. The largest
            // edge across all layers is returned.
            if( rightX < toRightX ){
                rightX = toRightX;
            }
        }

        return rightX;
    }

    public void DrawSebU( Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int ucnt ){

        foreach( int[] spriteInfo in seb.GetSprites( frame ) ){
            Image img				= imgs[ spriteInfo[ 1 ] ];
            //横に描画が超えるかの検査
            if(  spriteInfo[ 2 ] + ucnt * spriteInfo[ 4 ] + spriteInfo[ 4 ] < img.GetWidth() ){
                g.DrawImage( img, x + spriteInfo[ 6 ], y + spriteInfo[ 7 ], spriteInfo[ 2 ] + ucnt * spriteInfo[ 4 ], spriteInfo[ 3 ], spriteInfo[ 4 ], spriteInfo[ 5 ] );
            }else{
                g.DrawImage( img, x + spriteInfo[ 6 ], y + spriteInfo[ 7 ], spriteInfo[ 2 ], spriteInfo[ 3 ], spriteInfo[ 4 ], spriteInfo[ 5 ] );
            }
			
        }
    }

    public void DrawSebU( Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int layer, int ucnt ){

        // Draws a single layer of the frame, applying the same horizontal shift and fallback rule
        // as the all-layer version.
        int[] spriteInfo		= seb.GetSprite( frame, layer );
        Image img				= imgs[ spriteInfo[ 1 ] ];
        
        //横に描画が超えるかの検査
        if(  spriteInfo[ 2 ] + ucnt * spriteInfo[ 4 ] + spriteInfo[ 4 ] < img.GetWidth() ){
            g.DrawImage( img, x + spriteInfo[ 6 ], y + spriteInfo[ 7 ], spriteInfo[ 2 ] + ucnt * spriteInfo[ 4 ], spriteInfo[ 3 ], spriteInfo[ 4 ], spriteInfo[ 5 ] );
        }else{
            g.DrawImage( img, x + spriteInfo[ 6 ], y + spriteInfo[ 7 ], spriteInfo[ 2 ], spriteInfo[ 3 ], spriteInfo[ 4 ], spriteInfo[ 5 ] );
        }
    }

    public void DrawSebV( Graphics g, int x, int y, Seb seb, Image[] imgs, int frame, int vcnt ){

        foreach( int[] spriteInfo in seb.GetSprites( frame ) ){
            Image img				= imgs[ spriteInfo[ 1 ] ];
            
            //縦検査
            if( spriteInfo[ 3 ] + vcnt * spriteInfo[ 5 ] + spriteInfo[ 5 ] < img.GetHeight() ){
                g.DrawImage( img, x + spriteInfo[ 6 ], y + spriteInfo[ 7 ], spriteInfo[ 2 ], spriteInfo[ 3 ] + vcnt * spriteInfo[ 5 ], spriteInfo[ 4 ], spriteInfo[ 5 ] );
            }else{
                g.DrawImage( img, x + spriteInfo[ 6 ], y + spriteInfo[ 7 ], spriteInfo[ 2 ], spriteInfo[ 3 ], spriteInfo[ 4 ], spriteInfo[ 5 ] );
            }
			
        }
    }

    public void DrawSeb( Graphics g, int x, int y, Seb seb, Image img, int frame ){
        foreach( int[] spriteInfo in seb.GetSprites( frame ) ){
            // Layers with a negative image index are skipped. For the rest, the index is otherwise
            // ignored and every layer is cut from the single img.
            if( spriteInfo[ 1 ] < 0 ){
                continue;
            }

            g.DrawImage( img, x + spriteInfo[ 6 ], y + spriteInfo[ 7 ], spriteInfo[ 2 ], spriteInfo[ 3 ], spriteInfo[ 4 ], spriteInfo[ 5 ] );
        }
    }
    
    public void DrawSebReverse(Graphics g, int x, int y, Seb seb, int frame, Image[] imgs) {
        foreach( int[] spriteInfo in seb.GetSprites( frame ) ){
            if( spriteInfo[ 1 ] < 0 ){
                continue;
            }
            // Only positions are mirrored around x: a layer with offset 4 and width 10 at x 100 is
            // placed at 86. The source region is passed unchanged.
            g.DrawImage( imgs[ spriteInfo[ 1 ] ], x - spriteInfo[ 6 ] - spriteInfo[ 4 ],
                    y + spriteInfo[ 7 ], spriteInfo[ 2 ], spriteInfo[ 3 ],
                    spriteInfo[ 4 ], spriteInfo[ 5 ] );
        }
    }

    public void DrawHuman( Graphics g, int x, int y, int sebId, int frame, Human human ){

        int flag		= 0;
        // When BitUtil.Check(human.flag_, 1) holds, the value 4 is set in the flag passed on.
        // human.order_ goes into the parameter the shorter overloads call gadget.
        if( BitUtil.Check( human.flag_, 1 ) ){
            flag		|= 4;
        }

        DrawHuman(g, x, y, sebId, frame, human.type_, human.GetCharacter(), flag, null, human.order_, human.headDir_, human.auraLevel_);
    }

    public void DrawHuman( Graphics g, int x, int y, int sebId, int frame, int type, Character chara ){
        // The shorter overloads fill the missing arguments with flag 0, a null group, gadget -1,
        // headDir -1 and aura level 0.
        DrawHuman(g, x, y, sebId, frame, type, chara, 0, null, -1, -1, 0);
    }

    public void DrawHuman( Graphics g, int x, int y, int sebId, int frame, int type, Character chara, int flag ){
        DrawHuman(g, x, y, sebId, frame, type, chara, flag, null, -1, -1, 0);
    }

    public void DrawHuman( Graphics g, int x, int y, int sebId, int frame, int type, Character chara, int flag, int[] group ){
        DrawHuman(g, x, y, sebId, frame, type, chara, flag, group, -1, -1, 0);
    }

    public void DrawHuman( Graphics g, int x, int y, int sebId, int frame, int type, Character chara, int flag, int[] group, int gadget ){
        DrawHuman(g, x, y, sebId, frame, type, chara, flag, group, gadget, -1, 0);
    }

    public void DrawHuman( Graphics g, int x, int y, int sebId, int frame, int type, Character chara, int flag, int[] group, int gadget, int headDir ){
        DrawHuman(g, x, y, sebId, frame, type, chara, flag, group, gadget, headDir, 0);
    }
}
//-------------------------------------------------------
}
