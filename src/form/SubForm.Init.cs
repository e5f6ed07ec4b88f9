/*
 * Prepares a SubForm for display according to its type_. After base setup it fetches the shared
 * AppData, Canvas and FormManager instances and sets the soft-key labels from configData_. It then
 * runs one type-specific branch that builds menus, lists, pages or event resources into the form's
 * fields. Most branches read game state from apdat_ and leave index arrays (list1_, list2_,
 * list3_) or vectors (ary1_, ary2_, ary3_) for the drawing and input code, often ordered by
 * in-place bubble sorts. Some branches also write game state: item use counts, affinities, charge
 * and quality bonuses, exam scores, one-shot events and a saved value.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.io;
using bririlin.common.cfg;
namespace form
{
	public partial class SubForm : MyFormBase
    {
        public override bool Init()
        {
            // Base initialisation runs first, so the type-specific setup below can overwrite
            // anything it sets.
            base.Init();
            // These three references are stored in fields and used by every branch below, so they
            // must be assigned before any branch runs.
            apdat_ = main.AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
            canvas_.DecideKeyState();
			// Resets per-open state so a reused form does not carry a jingle or animation frame
			// over from its previous display.
			jingle_ = -1;
			frame_ = 0;
			
			// Shared scratch vector: the list branches append indices to it and convert it with
			// IntegerVectorToIntAry; some branches replace it with a fresh vector first.
			java.util.Vector xbuf = new java.util.Vector();
			
			// configData_ is indexed by form type, and each row holds the left and right
			// soft-label indices.
			int sfi1 = configData_[type_][0];
			int sfi2 = configData_[type_][1];
			// In the trial build, menu-type forms override the left label with entry 10 of
			// softLabels_.
			if(Config.TRIAL_VERSION)
				if(IsMenu())
					sfi1 = 10;
			SetSoftLabel(main.AppData.softLabels_[sfi1], main.AppData.softLabels_[sfi2], null, null);
			
			makeChartResource_ = false;
			// The chart resource is loaded lazily into AppData and kept there for later forms.
			// makeChartResource_ records whether this call created it, and stays false when the
			// resource already exists or the type is not in the list.
			if(main.AppData.p904_)
			{
				if(apdat_.resChart_ == null)
				{
					if(type_ == 7 || type_ == TYPE_DIPLOMATIC_RELATIONS || type_ == TYPE_CRUISE_PLAN || type_ == TYPE_CRUISE_PLAN_CHANGE ||
						type_ == TYPE_COUNTRY || type_ == TYPE_OPEN_COUNTRY_SELECT || type_ == TYPE_START_COUNTRY_SELECT)
					{
						apdat_.resChart_ = new ResourceManager(null, null, null, null, null, null, null);
						// Reads record 14 from record store 1 and loads it with mode 3; this only
						// happens when resChart_ was still null.
						apdat_.resChart_.Load(RecordStore.ReadRecord(1, 14), 3);
		                makeChartResource_ = true;
					}
				}
			}
			
			if(type_ == 2)
			{
                // Clears any earlier menu list so the entries added below are the only ones.
                menus_ = null;
				AddMenu(9, 1);
                // Entries 14 and 15 appear only when bits 2 and 4 of save_.ints[6] are set, so the
                // menu length is 4, 5 or 6.
                if (BitUtil.Check(apdat_.save_.ints[6], 2))
				    AddMenu(14, 1);
                if (BitUtil.Check(apdat_.save_.ints[6], 4))
					AddMenu(15, 1);
				AddMenu(28, 1);
				AddMenu(10, 1);
				AddMenu(0, 1);
				value1_ = 0;
			}
			else if(type_ == 4)
			{
				AddMenu(1, 1);
				AddMenu(2, 1);
				AddMenu(3, 1);
				AddMenu(4, 1);
				AddMenu(5, 1);
				// Entry 17 is added only in debug builds.
				if(Config.DEBUG)
					AddMenu(17, 1);
			}
			else if(type_ == 3)
			{
				AddMenu(19, 1);
				AddMenu(11, 1);
				AddMenu(27, 1);
				AddMenu(30, 1);
				AddMenu(21, 1);
				// Entry 31 is offered only while chip model 138 has state 1.
				if(apdat_.chipModels_[138].state_ == 1)
					AddMenu(31, 1);
			}
			else if(type_ == 7)
			{
				textLay_ = new TextLayout();
				// The Japanese layout uses a narrower box with tighter line spacing. The other
				// layout is 186 wide, uses spacing 8 and sets font size 10 explicitly.
				if(Jp())
				{
					textLay_.SetSize(146, 124);
					textLay_.SetLineSpace(6);
				}
				else
				{
					textLay_.SetSize(186, 124);
					textLay_.SetLineSpace(8);
					textLay_.SetFontSize(10);
				}
				textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				// page_ selects which manual text is laid out. Flush is called after all settings
				// so the layout reflects the final size, colour and text.
				textLay_.SetText(apdat_.manualTexts_[page_]);
				textLay_.Flush();
			}
			else if(type_ == 8)
			{
				InitDialog("ゲームセーブ中", string.Empty);
			}
			else if(type_ == 9)
			{
			}
			else if(type_ == 11)
			{
		        // Each of the 11 slots pairs a raw count in vals with a point value in edPoints_
		        // and a display string in edItems_. Slots 5 and 10 are filled later as point sums.
		        long[] vals = new long[11];
				edItems_ = new string[11];
				edPoints_ = new long[11];
				edEffectPoints_ = new long[11];
				
				vals[0] = apdat_.save_.lngs[0];
				// Counts bonus entries whose type_ and state_ are both 1.
				for(int i = 0 ; i < apdat_.bonusData_.Length ; i++)
					if(apdat_.bonusData_[i].type_ == 1 && apdat_.bonusData_[i].state_ == 1)
						vals[1]++;
				// Starts at index 1, so investData_[0] is never counted; only entries with state_
				// 3 are counted.
				for(int i = 1 ; i < apdat_.investData_.Length ; i++)
					if(apdat_.investData_[i].state_ == 3)
						vals[2]++;
				for(int i = 0 ; i < apdat_.characters_.Length ; i++)
				{
				    data.Character ch = apdat_.characters_[i];
					// Skips characters with state 0 and those that fail CheckNormalCustomer, so
					// vals[3] counts only active normal customers.
					if(ch.state_ == 0 || ! ch.CheckNormalCustomer())
						continue;
					vals[3]++;
				}
                vals[4] = apdat_.save_.ints[21];
                vals[6] = 0;
                // Sums fan_ of characters with state 1 that do not have flag 16.
                for (int i = 0; i < apdat_.characters_.Length; i++)
                    if (apdat_.characters_[i].state_ == 1 && !apdat_.characters_[i].Check(16))
                        vals[6] += apdat_.characters_[i].fan_;
                // Adds the first four greatestExamScore_ entries.
                for (int i = 0; i < 4; i++)
                    vals[7] += apdat_.greatestExamScore_[i];
                vals[8] = 0L;
                for (int i = 0; i < apdat_.countryData_.Length; i++)
                    if (apdat_.countryData_[i].state_ == 2)
                        vals[8]++;
                vals[9] = apdat_.save_.ints[TYPE_LODGING_LIST];
                
				// Converts each raw count to points using its multiplier in POINT_MUL.
				for(int i = 0 ; i < vals.Length ; i++)
					edPoints_[i] = vals[i] * POINT_MUL[i];
                // The money slot is scaled down after multiplication. For example, a product of
                // 1,000,000 becomes 2000 points, and the integer division drops any remainder
                // below 500.
                edPoints_[0] /= 500L;

                // The subtotal sums the points of the first POINT_PAGE[0]-1 slots (0-4) into slot
                // 5, and the total sums the subtotal and the slots after it up to POINT_PAGE[1]-2
                // (5-9) into slot 10. Both run after the division in slot 0, so they use the
                // scaled money points.
                for (int i = 0; i < POINT_PAGE[0] - 1; i++)
                    vals[5] += edPoints_[i];
                edPoints_[5] = vals[5];
                for (int i = POINT_PAGE[0] - 1; i < POINT_PAGE[1] - 1; i++)
                    vals[10] += edPoints_[i];
                edPoints_[10] = vals[10];

                // Slot 0 shows its raw value as money through YEN and the others use comma
                // grouping. Slots 5 and 10 hold the point sums in vals, so their text shows
                // subtotal and total points.
                for (int i = 0; i < edPoints_.Length; i++)
                    if (i == 0)
                        edItems_[i] = StringUtil.Replace(LT(POINT_STR[i]), "<0>", YEN(vals[i]));
                    else
                        edItems_[i] = StringUtil.Replace(LT(POINT_STR[i]), "<0>", main.AppData.CommaSeparate(vals[i]));
			}
			else if(type_ == 5)
			{
				// Event forms reserve four resource slots. SetEvent(0) starts at the first entry
				// of eventIds_, which this branch leaves unchanged while type 23 and the later
				// event branches set it.
				resEvents_ = new ResourceManager[4];
				SetEvent(0);
			}
			else if(type_ == 23)
			{
				resEvents_ = new ResourceManager[4];
				eventIds_ = new int[]{3};
				SetEvent(0);
			}
			else if(type_ == 14)
			{
				AddMenu(6, 1);
				AddMenu(7, 1);
				AddMenu(8, 1);
			}

			// This begins a separate if chain, so the type 15 and later checks run even after one
			// of the branches above matched; type values are distinct, so at most one branch still
			// does work.
			if(type_ == 15)
			{
                // Sorts buildable models into three category buckets. Only models that exist, have
                // state_ 1 and carry flag 65536 are kept, and a negative category_ is clamped into
                // bucket 0.
                java.util.Vector[] bvs = new java.util.Vector[3];
                for(int i = 0 ; i < bvs.Length ; i++)
                    bvs[i] = new java.util.Vector();
                for(int i = 0 ; i < apdat_.chipModels_.Length ; i ++)
                {
                    if(apdat_.chipModels_[i] == null) continue;
                    if(apdat_.chipModels_[i].state_ != 1) continue;
                    data.ChipModel cpm = apdat_.chipModels_[i];
                    if(! cpm.Check(65536)) continue; 
                    int cat = main.AppData.ClampMin(cpm.category_, 0);
                    bvs[cat].AddElement(new java.lang.JInteger(i));
                }
                for(int i = 0 ; i < bvs.Length ; i ++)
				{
                    xbuf = bvs[i];
	                // Bubble sort per bucket: each outer pass carries the smallest sort_ from the
	                // end down to position j, giving ascending sort_ order. Each bucket is stored
	                // back into its vector through xbuf's reference.
	                for(int j = 0 ; j < xbuf.Size() - 1 ; j ++)
	                    for(int k = xbuf.Size() - 1 ; k > j ; k --)
	                        if(apdat_.chipModels_[((java.lang.JInteger)xbuf.ElementAt(k - 1)).IntValue()].sort_ > apdat_.chipModels_[((java.lang.JInteger)xbuf.ElementAt(k)).IntValue()].sort_)
	                        {
	                            object tmp = xbuf.ElementAt(k);
	                            xbuf.SetElementAt(xbuf.ElementAt(k - 1), k);
	                            xbuf.SetElementAt(tmp, k - 1);
	                        }
				}
                // Bit 16 of save_.ints[6] decides whether bucket 0 gets one or two marker rows.
                bool da = BitUtil.Check(apdat_.save_.ints[6], 16);
                buildList_ = new int[3][][];
                for (int i = 0; i < bvs.Length; i++)
                {
                    int d = 0;
                    // Only category 0 gets d extra leading rows (1 normally, 2 when da is set).
                    // Each model row is {haveChipModels_[idx], idx}.
                    if (i == 0)
                        if (da) d = 2;
                        else d = 1;
                    buildList_[i] = new int[bvs[i].Size() + d][];
                    for (int j = 0; j < bvs[i].Size(); j++)
                    {
                        int idx = ((java.lang.JInteger)bvs[i].ElementAt(j)).IntValue();
                        buildList_[i][j + d] = new int[] { apdat_.haveChipModels_[idx], idx };
                    }
                }
                // Moves the first models forward and puts markers between them. With da and models
                // A,B,C the row [_,_,A,B,C] becomes [A,-1,B,-2,C]; without da, [_,A,B] becomes
                // [A,-1,B].
                if (da)
                {
                    buildList_[0][0] = buildList_[0][2];
                    buildList_[0][1] = new int[] { -1 };
                    buildList_[0][2] = buildList_[0][3];
                    buildList_[0][3] = new int[] { -2 };
                }
                else
                {
                    buildList_[0][0] = buildList_[0][1];
                    buildList_[0][1] = new int[] { -1 };
                }
                buildCategory_ = 0;
                // Event 101 runs only the first time, as recorded by CheckAlreadyEvent.
                if (! apdat_.CheckAlreadyEvent(101))
                    apdat_.ExecEvent(101, null, null);
			}
			else if(type_ == 16)
			{
                // When a placed map chip is given, its model replaces chipModel_; otherwise
                // chipModel_ must already be set before Init.
                if (mapchip_ != null)
                    chipModel_ = mapchip_.GetModel();
    	        // Build time is the model's frame_ times 100, and the worker animation restarts at
    	        // 0.
    	        buildFrame_ = chipModel_.frame_ * 100;
    	        workerFrame_ = 0;
                game.Building bld = null;
                if (mapchip_ != null)
                    bld = mapchip_.GetBuilding();

                // Visitor history exists only for a real building whose model has flag 16384; then
                // the right soft label comes from configData_ and the left label is fixed to entry
                // 14.
                if (bld != null && chipModel_.Check(16384))
                {
                    SetSoftLabel(main.AppData.softLabels_[14], main.AppData.softLabels_[configData_[type_][1]], null, null);
    
    				ary1_ = new java.util.Vector();
                	int thatMonth = apdat_.save_.ints[1];
    				for(int i = 0 ; i < 12 ; i ++)
    				{
    					// Walks months backwards from the current one and wraps. With thatMonth 2
    					// the order is 2,1,0,11,10 and so on down to 3. Each month with records
    					// adds a one-element int[]{month} marker followed by that month's records.
    					int tgt = (thatMonth - i + 12) % 12;
    					if(bld.visitorRecord_[tgt].Size() == 0) continue;
    					ary1_.AddElement(new int[]{ tgt });
    					for(int j = 0 ; j < bld.visitorRecord_[tgt].Size() ; j ++)
    					    ary1_.AddElement(bld.visitorRecord_[tgt].ElementAt(j));
    				}
                }

                // ary2_ always starts with an empty page. The loop then splits bonuses of nonzero
                // type_ into pages whose summed aroundFacility_ lengths stay at most 7. For
                // example, lengths 3,3,2 give pages {3,3} and {2}, because 6+2 exceeds 7.
                ary2_ = new java.util.Vector();
                ary2_.AddElement(new int[] { });
                if (bld != null && bld.Check(16384) && bld.Check(65536))
                {
                    java.util.Vector bvec = new java.util.Vector();
                    int bsum = 0;
                    for (int i = 0; i < bld.bonusList_.Length; i++)
                    {
                        if (bld.bonusList_[i] <= 0)
                            continue;
    			        data.BonusData bon = apdat_.bonusData_[i];
                        if (bon.type_ == 0)
                            continue;
    
                        if (bsum + bon.aroundFacility_.Length > 7)
                        {
                            ary2_.AddElement(apdat_.IntegerVectorToIntAry(bvec));
                            bvec.RemoveAllElements();
                            bsum = 0;
                        }
                        bvec.AddElement(new java.lang.JInteger(i));
                        bsum += bon.aroundFacility_.Length;
                    }
                    // Adds the last partial page. If no page was flushed and nothing was
                    // collected, it adds an empty page, so the flagged case always yields at least
                    // two entries.
                    if (bvec.Size() > 0 || ary2_.Size() == 1)
                        ary2_.AddElement(apdat_.IntegerVectorToIntAry(bvec));
                }

                // Same paging as ary2_, but only for bonuses with type_ 0. Each one counts as 1,
                // so a page holds at most seven bonuses.
                ary3_ = new java.util.Vector();
                ary3_.AddElement(new int[] { });
                if (bld != null && bld.Check(16384) && bld.Check(65536))
                {
                    java.util.Vector bvec = new java.util.Vector();
                    int bsum = 0;
                    for (int i = 0; i < bld.bonusList_.Length; i++)
                    {
                        if(bld.bonusList_[i] <= 0)
                            continue;
    			        data.BonusData bon = apdat_.bonusData_[i];
                        if(bon.type_ != 0)
                            continue;
                        
                        if (bsum + 1 > 7)
                        {
                            ary3_.AddElement(apdat_.IntegerVectorToIntAry(bvec));
                            bvec.RemoveAllElements();
                            bsum = 0;
                        }
                        bvec.AddElement(new java.lang.JInteger(i));
                        bsum ++;
                    }
                    if (bvec.Size() > 0 || ary3_.Size() == 1)
                        ary3_.AddElement(apdat_.IntegerVectorToIntAry(bvec));
                }
                // ary3_ grows past its leading empty entry only when the flagged branch above ran,
                // so event 244 fires once for a type_ 0 model shown in that case.
                if (ary3_.Size() > 1 && chipModel_.type_ == 0)
                    if (! apdat_.CheckAlreadyEvent(244))
                        apdat_.ExecEvent(244, null, null);
    
                // Page ids for the info view. Page 0 is always present, page 2 only for model 138
                // on a finished chip, pages 3 and 5 for flag 16384 models, and page 4 whenever a
                // map chip exists.
                java.util.Vector xv = new java.util.Vector();
                xv.AddElement(new java.lang.JInteger(0));
                if (chipModel_.Check(16384))
                {
                    if (chipModel_.id_ == 138 && mapchip_ != null && ! mapchip_.IsConstructing())
                        xv.AddElement(new java.lang.JInteger(2));
                    xv.AddElement(new java.lang.JInteger(3));
                    xv.AddElement(new java.lang.JInteger(5));
                }
                if (mapchip_ != null)
                    xv.AddElement(new java.lang.JInteger(4));
                buildInfoPages_ = apdat_.IntegerVectorToIntAry(xv);
    
                // link_ stays true unless the chip is placed and finished and its model has flag
                // 16384 or id 66, 116 or 117. Only then is reachability checked below.
                link_ = true;
                if (mapchip_ != null)
                {
                    if (chipModel_.Check(16384) || chipModel_.id_ == 66 || chipModel_.id_ == 116 || chipModel_.id_ == 117)
                    {
                        if (! mapchip_.IsConstructing())
                        {
                            link_ = false;
                            game.MapChip setPoint = null;
                            game.MapChip targetPoint = mapchip_;
                            game.Map map = apdat_.maps_[0];
                            // Finds the first building in model table 110 that lies on the open
                            // deck; its chip becomes the start point for the route search.
                            for (int i = 0; i < map.modelTable_[110].Size(); i++)
                            {
                                game.Building bl = (game.Building)map.modelTable_[110].ElementAt(i);
                                if (bl.mapchip_.deck_ == map.GetOpenDeck())
                                {
                                    setPoint = bl.mapchip_;
                                    break;
                                }
                            }
                            // On the same deck, builds a route map from the start point and
                            // retargets to the lowest map chip when one is found. The chip counts
                            // as linked if a near neighbour node of mode 0 exists.
                            if (mapchip_.deck_ == setPoint.deck_)
                            {
                                game.Map.RouteNode[][] nodes = map.GetRouteMapDFS(setPoint.deck_, setPoint.xi_, setPoint.yi_);
                                game.MapChip lowestPoint = apdat_.GetLowestMapChip(map, nodes, targetPoint.deck_, targetPoint.xi_, targetPoint.yi_);
                                if (lowestPoint != null)
                                    targetPoint = lowestPoint;
                                game.Map.RouteNode rt = apdat_.GetNearNeighborNode(map, nodes, targetPoint.deck_, targetPoint.xi_, targetPoint.yi_, 0);
                                if (rt != null)
                                    link_ = true;
                            }
                            // Otherwise, stairways linking the start and target chips also count
                            // as a link.
                            if (! link_)
                            {
                                java.util.Vector xwb = map.GetLinkStairways(setPoint, targetPoint);
                                if (xwb.Size() > 0)
                                    link_ = true;
                            }
                        }
                    }
                }
			}
			else if(type_ == 17 || type_ == TYPE_DIPLOMATIC_RELATIONS || type_ == TYPE_NEW_DANCE)
			{
				resEvents_ = new ResourceManager[4];
				eventIds_ = new int[]{ 2 };
				SetEvent(0);
			}
			else if(type_ == 29)
			{
				resEvents_ = new ResourceManager[4];
				eventIds_ = new int[]{ 3 };
				SetEvent(0);
			}
			else if(type_ == 20)
			{
			}
			else if(type_ == 21)
			{
				// Lists the indices of items that exist, are in category 1, have state_ 1 and a
				// nonzero saleNum_. list2_ gets one zeroed slot per item.
				ary1_ = new java.util.Vector();
				for(int i = 0 ; i < apdat_.itemData_.Length ; i ++)
				{
					data.ItemData iod = apdat_.itemData_[i];
					if(iod == null || ! iod.CheckCategory(1) || iod.state_ != 1)
						continue;
                    if (iod.saleNum_ == 0)
                        continue;
					ary1_.AddElement(new java.lang.JInteger(i));
				}
				list2_ = new int[apdat_.itemData_.Length];
		        if(! apdat_.CheckAlreadyEvent(119))
			        apdat_.ExecEvent(119, null, null);
			}
            else if (type_ == 26)
			{
                // Three passes order investment indices by state: all state 4 first, then state 2,
                // then state 1, each in index order. Other states are left out.
                for (int i = 0; i < apdat_.investData_.Length; i++)
				{
				    data.InvestData ivd = apdat_.investData_[i];
                    if (ivd.state_ == 4)
                        xbuf.AddElement(new java.lang.JInteger(i));
				}
                for (int i = 0; i < apdat_.investData_.Length; i++)
				{
				    data.InvestData ivd = apdat_.investData_[i];
                    if (ivd.state_ == 2)
                        xbuf.AddElement(new java.lang.JInteger(i));
				}
                for (int i = 0; i < apdat_.investData_.Length; i++)
				{
				    data.InvestData ivd = apdat_.investData_[i];
                    if (ivd.state_ == 1)
                        xbuf.AddElement(new java.lang.JInteger(i));
				}
                list1_ = apdat_.IntegerVectorToIntAry(xbuf);
				list2_ = new int[apdat_.investData_.Length];
			}
			else if (type_ == 22)
			{
				game.Building bld = mapchip_.GetBuilding();
                int[][] rels = null;
                // Relations are used only when the item lists this facility model; otherwise rels
                // stays null and both effects stay 0.
                int fidx = item_.SearchFacility(chipModel_.id_);
                if (fidx != -1)
                    rels = item_.relationUseEffect_[fidx];
                java.util.Vector xws = new java.util.Vector();
                int affinityBonus = 0;
                list1_ = new int[2];
                if (rels != null)
                {
                    for (int i = 0; i < rels.Length; i++)
					{
                        // Each relation row is {target, amount}. Target -1 is charge and -2 is
                        // quality; 0 to 999 is an affinity index, and 1000 to 1999 sets
                        // affinityBonus.
                        int[] rl = rels[i];
                        int att = rl[1];

                        // Once this item has been used on the model, affinity and other
                        // non-negative targets are skipped, while charge and quality still apply.
                        if (rl[0] >= 0 && chipModel_.itemUseNum_[item_.id_] > 0)
                            continue;

                        // Unless the item has flag 4, each earlier use cuts the amount to 75
                        // percent with truncation: 100 used twice becomes 75, then 56.
                        if (! item_.Check(4))
                            for (int j = 0; j < chipModel_.itemUseNum_[item_.id_]; j++)
                                att = att * 75 / 100;

                        // Charge amounts are rounded down to a multiple of 10, so 56 becomes 50.
                        if (rl[0] == -1)
                            att = att / 10 * 10;
                        if (rl[0] == -1)
                            list1_[0] = att;
                        else if (rl[0] == -2)
                            list1_[1] = att;
                        else
						{
							int idx = rl[0];
							if(idx < 1000)
							{
								// Limits the gain by the model's current affinity; a gain clamped
								// to 0 is dropped.
								att = main.AppData.ClampMax(att, TYPE_GUIDEBOOK - chipModel_.affinities_[idx]);
	                            if (att == 0)
	                                continue;
								int sue = chipModel_.affinities_[idx] + att;
	                            // The gain is applied at once only if the affinity stays in the
	                            // same band of five. 12+2=14 stays in band 2 and is applied, while
	                            // 12+4=16 moves to band 3 and is kept in xws as {index, gain}
	                            // instead.
	                            if (chipModel_.affinities_[idx] / 5 == sue / 5)
	                                chipModel_.affinities_[idx] = (sbyte)sue;
	                            else
	                                xws.AddElement(new int[] { idx % 1000, att });
							}
							else if(idx < 2000)
							{
								affinityBonus = att;
							}
						}
                    }
                }
                
                if (list1_[0] > 0)
                {
                    int n = chipModel_.GetCharge();
                    int m = chipModel_.chargeMax_;
                    int k = list1_[0];
                    // Charge beyond chargeMax_ counts at one fifth. With charge 80, max 100 and
                    // gain 40, the room of 20 is kept and the 20 over adds 4, giving 24.
                    if (n + k > m)
                    {
                        int ov = main.AppData.ClampMin(m - n, 0);
                        ov += (k - ov) / 5;
                        list1_[0] = ov;
                        k -= ov;
                    }
                }

                // Neither gain may exceed the model's current charge or quality.
                list1_[0] = main.AppData.ClampMax(list1_[0], chipModel_.GetCharge());
                list1_[1] = main.AppData.ClampMax(list1_[1], chipModel_.GetQuality());

                // Takes initial-plus-building-bonus values before and after adding the extra
                // charge and quality. list1_ is then replaced by the actual differences, so it
                // reflects what the getters really report.
                list3_ = new int[4];
                list3_[0] = chipModel_.GetInitialCharge() + bld.GetChargeBonus();
                list3_[1] = chipModel_.GetInitialQuality() + bld.GetQualityBonus();
                chipModel_.extraCharge_ += list1_[0];
                chipModel_.extraQuality_ += list1_[1];
                list3_[2] = chipModel_.GetInitialCharge() + bld.GetChargeBonus();
                list3_[3] = chipModel_.GetInitialQuality() + bld.GetQualityBonus();
                list1_[0] = list3_[2] - list3_[0];
                list1_[1] = list3_[3] - list3_[1];

                // ary1_ holds tag and payload pairs: JInteger 3 followed by the deferred {index,
                // gain} rows, and JInteger 6 followed by {0, affinityBonus}.
                ary1_ = new java.util.Vector();
                if (xws.Size() > 0)
                {
                    int[][] data = new int[xws.Size()][];
                    for (int i = 0; i < data.Length; i++)
                        data[i] = (int[])xws.ElementAt(i);
                    ary1_.AddElement(new java.lang.JInteger(3));
                    ary1_.AddElement(data);
                }
				if(affinityBonus > 0)
				{
                    ary1_.AddElement(new java.lang.JInteger(6));
                    ary1_.AddElement(new int[][]{ new int[]{ 0, affinityBonus } });
				}
                // For items with flag 16, the per-model use count is raised and capped at 99 so it
                // fits the sbyte array, and the item's own use count is incremented.
                if (item_.Check(16))
                {
                    chipModel_.itemUseNum_[item_.id_] = (sbyte)main.AppData.ClampMax(chipModel_.itemUseNum_[item_.id_] + 1, 99);
                    item_.useNum_++;
                }
			}
			else if(type_ == 27)
			{
                xbuf = new java.util.Vector();
                for (int i = 0; i < apdat_.investData_.Length; i++)
				{
                    // Lists investments with state_ 1. page_ is set to the list position of
                    // invest_ when it is among them, so the view opens on that entry.
                    if (apdat_.investData_[i].state_ != 1)
                        continue;
                    if (invest_ == apdat_.investData_[i])
                        page_ = xbuf.Size();
                    xbuf.AddElement(new java.lang.JInteger(i));
                }
                list1_ = apdat_.IntegerVectorToIntAry(xbuf);
			}
			else if(type_ == 28)
			{
                // Counts placed instances on map 0 for each model with nonzero upkeep_. value1_
                // gains the instance count and value2_ the total upkeep. Each ary1_ row is {model,
                // count, upkeep times count}.
                int[] cnts = new int[apdat_.chipModels_.Length];
                for (int i = 0; i < apdat_.chipModels_.Length; i++)
                {
                    if (apdat_.chipModels_[i] == null)
                        continue;
                    if (apdat_.maps_[0].modelTable_[i].Size() == 0)
                        continue;
                    if (apdat_.chipModels_[i].upkeep_ == 0)
                        continue;
                    cnts[i] += apdat_.maps_[0].modelTable_[i].Size();
                }
                ary1_ = new java.util.Vector();
                for (int i = 0; i < cnts.Length; i++)
                {
                    if (cnts[i] == 0)
                        continue;
                    value1_ += cnts[i];
                    value2_ += apdat_.chipModels_[i].upkeep_ * cnts[i];
                    ary1_.AddElement(new int[] { i, cnts[i], apdat_.chipModels_[i].upkeep_ * cnts[i] });
                }
                // Bubble sort of the rows into ascending model sort_ order.
                for(int i = 0 ; i < ary1_.Size() - 1 ; i ++)
                    for(int j = ary1_.Size() - 1 ; j > i ; j --)
					{
        	            int[] d1 = (int[])ary1_.ElementAt(j - 1);
        	            int[] d2 = (int[])ary1_.ElementAt(j);
                        if(apdat_.chipModels_[d1[0]].sort_ > apdat_.chipModels_[d2[0]].sort_)
                        {
							ary1_.SetElementAt(d2, j - 1);
							ary1_.SetElementAt(d1, j);
                        }
					}
			}
			else if(type_ == 30)
			{
                xbuf = new java.util.Vector();
                for (int i = 0; i < apdat_.chipModels_.Length; i++)
                {
                    data.ChipModel cpm = apdat_.chipModels_[i];
                    if (cpm == null || ! cpm.Check(16384) || ! cpm.Check(65536) || apdat_.maps_[0].modelTable_[i].Size() <= 0)
                        continue;
                    xbuf.AddElement(new java.lang.JInteger(i));
                }
                // A -1 entry is put first only when the list is not empty. The sort starts at i=1,
                // so it never compares or moves that head entry.
                if (xbuf.Size() > 0)
                    xbuf.InsertElementAt(new java.lang.JInteger(-1), 0);
                list1_ = apdat_.IntegerVectorToIntAry(xbuf);
                for (int i = 1; i < list1_.Length - 1; i++)
                    for (int j = list1_.Length - 1; j > i; j--)
                    {
                        int sort1 = apdat_.chipModels_[list1_[j - 1]].sort_;
                        int sort2 = apdat_.chipModels_[list1_[j]].sort_;
                        if (sort1 > sort2)
                        {
                            int tmp = list1_[j];
                            list1_[j] = list1_[j - 1];
                            list1_[j - 1] = tmp;
                        }
                    }
			}
            else if (type_ == 31)
            {
                ary1_ = new java.util.Vector();
                // Without a model, lists every building with flags 16384 and 65536; with one,
                // lists every placed instance of that model.
                if (chipModel_ == null)
                {
                    for (int i = 0; i < apdat_.maps_[0].buildings_.Size(); i++)
                    {
                        game.Building bld = (game.Building)apdat_.maps_[0].buildings_.ElementAt(i);
                        if(bld.Check(16384) && bld.Check(65536))
                            ary1_.AddElement(bld);
                    }
				}
				else
				{
                    for (int i = 0; i < apdat_.maps_[0].modelTable_[chipModel_.id_].Size(); i++)
					{
                        ary1_.AddElement(apdat_.maps_[0].modelTable_[chipModel_.id_].ElementAt(i));
					}
				}
                // Bubble sort with the comparison reversed, giving descending attraction_.
                for (int i = 0; i < ary1_.Size() - 1; i++)
                    for (int j = ary1_.Size() - 1; j > i; j--)
                    {
                        game.Building bld1 = (game.Building)ary1_.ElementAt(j - 1);
                        game.Building bld2 = (game.Building)ary1_.ElementAt(j);
                        if (bld1.attraction_ < bld2.attraction_)
                        {
                            Object tmp = ary1_.ElementAt(j);
                            ary1_.SetElementAt(ary1_.ElementAt(j - 1), j);
                            ary1_.SetElementAt(tmp, j - 1);
                        }
                    }
            }
			else if(type_ == TYPE_LODGING_GROUP_LIST)
			{
                // cal counts the lodging customers per character, and list1_ keeps the characters
                // with at least one.
                game.Human[] cms = apdat_.GetLodgingCustomers();
                int[] cal = new int[apdat_.characters_.Length];
                for(int i = 0 ; i < cms.Length ; i ++)
                    cal[cms[i].characterIndex_] ++;
                xbuf = new java.util.Vector();
                for(int i = 0 ; i < cal.Length ; i ++)
                    if(cal[i] > 0)
                        xbuf.AddElement(new java.lang.JInteger(i));
                list1_ = apdat_.IntegerVectorToIntAry(xbuf);
                for(int i = 0 ; i < list1_.Length - 1 ; i ++)
                    for(int j = list1_.Length - 1 ; j > i ; j --)
                	{
                        data.Character ch1 = apdat_.characters_[list1_[j - 1]];
                        data.Character ch2 = apdat_.characters_[list1_[j]];
                        bool flg = false;
                        // Swaps move flag 16 characters behind those without it. Among flag 16
                        // characters, those with flag 4096 go last, and those sharing both flags
                        // go in ascending gender_.
                        if(ch1.Check(16) && ! ch2.Check(16))
                            flg = true;
                        if(ch1.Check(16) && ch2.Check(16))
                        {
							if (ch1.Check(4096) && ! ch2.Check(4096))
								flg = true;
							if (ch1.Check(4096) && ch2.Check(4096) && ch1.gender_ > ch2.gender_)
								flg = true;
                        }
						if(flg)
						{
                            int tmp = list1_[j];
                            list1_[j] = list1_[j - 1];
                            list1_[j - 1] = tmp;
						}
                	}
                // Filled after sorting, so list2_[i] is the guest count of the character at
                // list1_[i].
                list2_ = new int[list1_.Length];
                for(int i = 0 ; i < list1_.Length ; i ++)
                    list2_[i] = cal[list1_[i]];
			}
			else if(type_ == TYPE_LODGING_LIST)
			{
                game.Human[] cms = apdat_.GetLodgingCustomers();
                ary1_ = new java.util.Vector();
                // Keeps only the lodging customers of the chosen character chara_.
                for(int i = 0 ; i < cms.Length ; i ++)
                    if(cms[i].characterIndex_ == chara_.id_)
                        ary1_.AddElement(cms[i]);
			}
			else if(type_ == TYPE_MOOD_TOP10)
			{
                xbuf = new java.util.Vector();
                // Building indices on map 0 whose model has both flags 65536 and 16384, sorted by
                // descending attraction_ below.
                for(int i = 0 ; i < apdat_.maps_[0].buildings_.Size() ; i ++)
                {
                    game.Building bld = (game.Building)apdat_.maps_[0].buildings_.ElementAt(i);
                    data.ChipModel cmod = bld.model_;
                    if(! cmod.Check(65536)) 
                        continue;
                    if(! cmod.Check(16384)) 
                        continue;
                    xbuf.AddElement(new java.lang.JInteger(i));
                }
                int[] xrys = apdat_.IntegerVectorToIntAry(xbuf);
                for(int i = 0 ; i < xrys.Length - 1 ; i ++)
                    for(int j = xrys.Length - 1 ; j > i ; j --)
                    {
                        game.Building bld1 = (game.Building)apdat_.maps_[0].buildings_.ElementAt(xrys[j - 1]);
                        game.Building bld2 = (game.Building)apdat_.maps_[0].buildings_.ElementAt(xrys[j]);
                        if(bld1.attraction_ < bld2.attraction_) 
                        {
                            int itmp = xrys[j];
                            xrys[j] = xrys[j - 1];
                            xrys[j - 1] = itmp;
                        }
                    }
                // Keeps at most the first ten after sorting; with fewer buildings the list is
                // shorter.
                list1_ = new int[main.AppData.ClampMax(xrys.Length, 10)];
                for(int i = 0 ; i < list1_.Length ; i ++)
                    list1_[i] = xrys[i];
			}
            else if (type_ == TYPE_DICTIONARY)
            {
                // A list1_ set by the caller is kept; otherwise it is built from bonuses with
                // state_ 1 and type_ 1.
                if (list1_ == null)
                {
                    for (int i = 0; i < apdat_.bonusData_.Length; i++)
                        if (apdat_.bonusData_[i].state_ == 1 && apdat_.bonusData_[i].type_ == 1)
                            xbuf.AddElement(new java.lang.JInteger(i));
                    list1_ = apdat_.IntegerVectorToIntAry(xbuf);
                }
                list2_ = new int[apdat_.bonusData_.Length];
                // value1_ is the starting entry; the frame starts at 30 per entry, so entry 2
                // gives frame 60.
                value2_ = value1_;
                frame_ = value1_ * 30;
            }
            else if (type_ == TYPE_THEATER_DICTIONARY)
            {
                if (list1_ == null)
                {
                    for (int i = 0; i < apdat_.itemData_.Length; i++)
                    {
                        if (apdat_.itemData_[i].category_ == 8)
                        {
				            data.ItemData idt = apdat_.itemData_[i];
				            // Category 8 items whose data_[0][0] is 6 appear only once their
				            // state_ is 1.
				            if(idt.data_[0][0] == 6 && idt.state_ != 1)
								continue;
                            xbuf.AddElement(new java.lang.JInteger(i));
                        }
                    }
                    list1_ = apdat_.IntegerVectorToIntAry(xbuf);
                }
                list2_ = new int[apdat_.itemData_.Length];
            }
			else if(type_ == TYPE_SORT_MENU)
			{
				AddMenu(22, 1);
				AddMenu(23, 1);
				AddMenu(24, 1);
				AddMenu(25, 1);
				AddMenu(26, 1);
			    // The menu starts at the left edge with y at the full game height.
			    x_ = 0;
				y_ = view_.GetGameHeight();
				list2_ = new int[5];
			}
			else if(type_ == TYPE_COUNTRY_LIST || type_ == TYPE_INDUSTRY_SELECT || type_ == TYPE_CRUISE_COUNTRY_SELECT)
			{
				// A caller-supplied list1_ is reused; otherwise the list holds countries with
				// state_ 2. ScrollUpdate receives the list length and 6.
				if(list1_ == null)
				{
	                for (int i = 0; i < apdat_.countryData_.Length; i++)
					{
					    data.CountryData cnd = apdat_.countryData_[i];
                        if (cnd.state_ == 2)
                            xbuf.AddElement(new java.lang.JInteger(i));
					}
                    list1_ = apdat_.IntegerVectorToIntAry(xbuf);
				}
				ScrollUpdate(list1_.Length, 6);
			}
			else if(type_ == TYPE_COUNTRY || type_ == TYPE_START_COUNTRY_SELECT)
			{
				if(list1_ == null)
				{
                    if (type_ == TYPE_START_COUNTRY_SELECT)
                    {
                        // The starting selection lists every country with a positive entry in
                        // sysSave_.bins[3] and calls NewGame on each listed country.
                        for (int i = 0; i < apdat_.sysSave_.bins[3].Length; i++)
                        {
                            if (apdat_.sysSave_.bins[3][i] <= 0)
                                continue;
                            data.CountryData cnd = apdat_.countryData_[i];
                            cnd.NewGame();
                            xbuf.AddElement(new java.lang.JInteger(i));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < apdat_.countryData_.Length; i++)
                        {
                            data.CountryData cnd = apdat_.countryData_[i];
                            if (cnd.state_ != 2)
                                continue;
                            // page_ is set to the list position of the country index stored in
                            // save_.ints[TYPE_INDUSTRY_SELECT].
                            if (apdat_.save_.ints[TYPE_INDUSTRY_SELECT] == i)
                                page_ = xbuf.Size();
                            xbuf.AddElement(new java.lang.JInteger(i));
                        }
                    }
                    list1_ = apdat_.IntegerVectorToIntAry(xbuf);
				}
			}
			else if(type_ == TYPE_PEOPLE)
			{
                if (list1_ == null)
                {
                    for (int i = 0; i < apdat_.characters_.Length; i++)
                    {
                        data.Character ch = apdat_.characters_[i];
                        // Lists characters with flag 1 and state_ 2 unless the caller set list1_.
                        if (ch.Check(1) && ch.state_ == 2)
                            xbuf.AddElement(new java.lang.JInteger(i));
                    }
                    list1_ = apdat_.IntegerVectorToIntAry(xbuf);
                }
			}
			else if(type_ == TYPE_INDUSTRY_RESULT)
			{
                resEvents_ = new ResourceManager[4];
                eventIds_ = new int[]{ 3 };
                SetEvent(0);
                // The growth amount uses finance for investment 0 and resort values otherwise.
                data.CountryData cnt = apdat_.GetIndustryCountry(invest_);
				if(invest_.id_ == 0)
				{
			        // Finance: a third of the remaining headroom, capped at 4000, scaled by the
			        // growth rate and a random factor 90 plus Random(20) percent, then rounded
			        // down to hundreds. With headroom 9000, rate 37 and Random 5: 3000, then 1110,
			        // then 1054, then 1000.
			        value1_ = main.AppData.ClampMax(4000, (cnt.financeMax_ - cnt.finance_) / 3);
			        value1_ = value1_ * cnt.financeGrowthRate_ / 100;
			        value1_ = value1_ * (90 + main.AppData.Random(20)) / 100;
			        value1_ = value1_ / 100 * 100;
				}
				else
				{
			        // Resort: half the headroom capped at 10, scaled by growth rate and the same
			        // random factor, with no rounding step.
			        value1_ = main.AppData.ClampMax(10, (cnt.resortMax_ - cnt.resort_) / 2);
			        value1_ = value1_ * cnt.resortGrowthRate_ / 100;
			        value1_ = value1_ * (90 + main.AppData.Random(20)) / 100;
				}
				// The follow-up value stays TYPE_SORT_MENU unless save ints 59 or 60 are positive
				// and Random(6) returns 0, in which case it becomes 29.
				value3_ = TYPE_SORT_MENU;
				if(apdat_.save_.ints[59] > 0 || apdat_.save_.ints[60] > 0)
				{
					if(main.AppData.Random(6) == 0)
						value3_ = 29;
				}
			}
			else if(type_ == TYPE_EXCURSION_RESULT)
			{
                resEvents_ = new ResourceManager[4];
                eventIds_ = new int[]{ 3 };
                SetEvent(0);
                ary1_ = new java.util.Vector();
                // Collects every human in group 1 of each map that has an excursion result.
                for(int i = 0 ; i < apdat_.maps_.Length ; i ++)
				{
                    for(int j = 0 ; j < apdat_.maps_[i].humans_[1].Size() ; j ++)
					{
                        game.Human hum = (game.Human)apdat_.maps_[i].humans_[1].ElementAt(j);
                        if(hum.excursionResult_ != null)
                           ary1_.AddElement(hum);
					}
				}
                list1_ = new int[ary1_.Size()];
                for(int i = 0 ; i < list1_.Length ; i ++)
                    list1_[i] = 218 + i * TYPE_GUIDEBOOK;
				ary2_ = new java.util.Vector();
				// Moves the form up 12 and prepares empty holders for later result pages.
				y_ -= 12;
				list3_ = new int[10];
				ary3_ = new java.util.Vector();

			}
			else if(type_ == TYPE_START_COUNTRY_SELECT)
			{
				xbuf = new java.util.Vector();
                for (int i = 0; i < apdat_.countryData_.Length; i++)
                    xbuf.AddElement(new java.lang.JInteger(i));
			        list1_ = apdat_.IntegerVectorToIntAry(xbuf);
			}
			else if(type_ == TYPE_GUIDEBOOK)
			{
				// Five slots start as -1 and -10 to mark them unfilled.
				list1_ = new int[5];
				list2_ = new int[5];
				for(int i = 0 ; i < list1_.Length ; i ++)
				{
					list1_[i] = -1;
					list2_[i] = -10;
				}
				int sct = apdat_.examSection_;
                // A nonzero section score gains 20 per section count and is clamped to the section
                // maximum, so count 3 adds 60. The log entry is compared before the score changes,
                // so it is raised only when it matched the old score.
                if (apdat_.examScore_[sct] > 0)
                {
                    int addp = apdat_.sectionCount_[sct] * 20;
                    if (apdat_.examScore_[sct] == apdat_.examLog_[1].score_)
                        apdat_.examLog_[1].score_ = main.AppData.Clamp(apdat_.examLog_[1].score_ + addp, 0, apdat_.examMaxScore_[sct]);
                    apdat_.examScore_[sct] = main.AppData.Clamp(apdat_.examScore_[sct] + addp, 0, apdat_.examMaxScore_[apdat_.examSection_]);
				}
				value1_ = 0;
				value2_ = 0;
				// value1_ is the total score and value2_ the total maximum over all sections.
				for(int i = 0 ; i < apdat_.examScore_.Length ; i ++)
				{
					value1_ += apdat_.examScore_[i];
					value2_ += apdat_.examMaxScore_[i];
				}
				value3_ = 0;
				// value3_ is the first rank whose threshold in column 2 is at least the total; it
				// stays 0 when no threshold is met.
				for(int i = 0 ; i < main.AppData.EXAM_RANK_PARAM.Length ; i ++)
				{
					if(value1_ <= main.AppData.EXAM_RANK_PARAM[i][2])
					{
						value3_ = i;
						break;
					}
				}
				
				select_ = 0;
			}
			else if(type_ == TYPE_DISPATCH_SELECT)
			{
                // Loads a single event resource from record 3 of store 1 and lists characters that
                // have flag 256.
                resEvents_ = new ResourceManager[1];
                resEvents_[0] = new ResourceManager("img" + 2 + ".inf", "seb" + 2 + ".inf", null, null, null, null, null);
                resEvents_[0].Load(RecordStore.ReadRecord(1, 3), 3);
                
                xbuf = new java.util.Vector();
                for(int i = 0 ; i < apdat_.characters_.Length ; i ++)
				{
                    if(! apdat_.characters_[i].Check(256))
                        continue;
                    xbuf.AddElement(new java.lang.JInteger(i));
				}
                list1_ = apdat_.IntegerVectorToIntAry(xbuf);
			}
			else if(type_ == TYPE_CRUISE_PLAN_CHANGE)
			{
                // Clears the saved value at index TYPE_OPEN_COUNTRY_SELECT when the cruise plan
                // change form opens.
                apdat_.save_.ints[TYPE_OPEN_COUNTRY_SELECT] = 0;
			}
			
            // This is the only return, so every type that finishes setup reports success.
            return true;
        }
    }
}
