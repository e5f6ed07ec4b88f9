/*
 * Runs a Human's behaviour each tick and while it uses a map chip. Update advances the per-human
 * timers (enchant, speech bubble, aura, clothing flag, satisfaction drip). It then runs Script,
 * stops type-2 humans walking into one another, trails a leader's trace records, and advances the
 * animation frame and facing before applying and zeroing the velocity. VisitAction runs while a
 * chip is in use: on visit tick 1 it counts the use and queues chip-specific commands, with pay
 * steps taken from the use time; on later ticks it decays aura and falls back to Action or
 * ReturnHome. Visit handles one step of a visit script, using per-node arguments in
 * visit_.nodeArgs_ that VisitAction empties and queued AddCommandSetVisitNodeArg commands target.
 */
using data;
using main;
using java.util;
using java.lang;
using bririlin.unity.util;
using bririlin.unity.m3d4.util3d;

namespace game {

public
partial class Human {

                /// <summary>
                /// Runs one step of a visit script. script[1] is the step counter and is
                /// incremented first, so every call advances it, even one that returns false.
                /// script[3] and script[4] are the steps at which charge and satisfaction are paid,
                /// with -1 turning each off. script[2] is compared with the counter at the end, and
                /// -1 there means this path never reports completion. Chip ids that queue their own
                /// command sequence return right after queuing; the others fall through to the pay
                /// checks and the completion test.
                /// </summary>
                public bool Visit(int[] script) {
                        //現在予定されているスクリプトに対応した使用終了時のアクションを取る
                        script[1]++;
                        int usePayIndex = script[3];
                        int satisfactionPayIndex = script[4];
                        ChipModel model = visit_.model_;
                        
        // Chip 3 has no special step handling and falls through to the shared pay checks below.
        if (model.id_ == 3) { 
                
        } else if (model.id_ == 77 || model.id_ == 16 || model.id_ == Human.SCR_PAY_VISIT_CHARGE) {
                        // The arguments stored for this human's queue node: [0] is an item id (-1
                        // for none), [1] is a ready flag and [2] is set to the next script. The
                        // Length check comes first so that an array VisitAction has emptied is
                        // never indexed.
                        int[] nodeArgs = visit_.nodeArgs_[this.queueBaseNode_];
                        // Returns false while nothing is ready, so the order-driven chips wait
                        // here step after step until the node has a non-zero flag and an item.
                        if (nodeArgs.Length == 0 ||
                                nodeArgs[1] == 0 ||
                                nodeArgs[0] == -1) {
                                return false;
                        }
                        int itemId = nodeArgs[0];
                        ItemData item = apdat_.itemData_[itemId];
                        // Default follow-up script written to node argument 2 for categories other
                        // than 4.
                        int nextScript = SCR_DANCE_SINGLE;
                        
                        // Whether a charge step exists (script[3] != -1) is passed to the eat and
                        // drink commands below.
                        AddCommandWait(10);
                                
                        // Category 4 clears the ready flag before eating and sets the follow-up
                        // script to 10.
                        if (item.category_ == 4) {
                                this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 1, 0);
                                this.AddCommandEat(item.id_, script[3] != -1);
                                nextScript = 10;
                        } else if (item.category_ == 5) {
                                // Category 5 clears the item id while drinking, puts the same id
                                // back afterwards, and only then clears the ready flag. The order
                                // matters because these are queued commands that run in sequence.
                                this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 0, -1);
                                this.AddCommandDrink(item.id_, script[3] != -1);
                                this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 0, item.id_);
                                this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 1, 0);
                        } else if (item.category_ == 7) {      
                                // Category 7 always clears the ready flag first; it is smoked when
                                // the language is Japanese and eaten otherwise.
                                if (Language.Japanese()) {
                                        this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 1, 0);
                                        this.AddCommandSmoke(item.id_);
                                } else {
                                        this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 1, 0);
                                        this.AddCommandEat(item.id_, script[3] != -1);
                                }
                                
                        }
                        // Queued last, after the consume command, so the follow-up script is
                        // stored only once the item has been handled.
                        this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 2, nextScript);
                        
                        return true;
                }
        // Poker uses the same readiness check on the node arguments, then queues a poker hand and
        // stores 20 as the follow-up script.
        if (model.id_ == 59) {
                        int[] nodeArgs = visit_.nodeArgs_[this.queueBaseNode_];
                        if (nodeArgs.Length == 0 ||
                                nodeArgs[1] == 0 ||
                                nodeArgs[0] == -1) {
                                return false;
                        }
                        
                        int nextScript = 20;
                        
                        this.AddCommandWait(10);
                                
                        this.AddCommandPoker(0, script[3] != -1);
                        this.AddCommandSetVisitNodeArg(this.queueBaseNode_, 2, nextScript);
                        
                        return true;
                }
        
        // Roulette needs no node arguments; it only waits 5 and queues the roulette command.
        if (model.id_ == 60) {
                AddCommandWait(5);
                AddCommandRoulette();
                                return true;
                }
                
        // The move target is taken from x_ and y_ when the commands are queued. The human turns,
        // steps aside by SCR_DANCE_SINGLE in x and 20 up, and pays satisfaction there. It then
        // walks back to the queued position and pays the charge, so both payments happen through
        // commands rather than the step checks below.
        if (model.id_ == 132) {
                AddCommandRotate(0);
                AddCommandMove((int)x_+SCR_DANCE_SINGLE, (int)y_ - 20, 0);
                AddCommandRotate(2);
                AddCommandPayVisitSatisfaction();
                AddCommandMove((int)x_, (int)y_, 0);
                AddCommandPayVisitCharge();
                return true;
                }
        
                        // On step 4 only, adds a task whose second value is script[2] minus 2. For
                        // example, with script[2] = 30 the task is {0, 28}. The step then
                        // continues to the pay checks.
                        if (model.id_ == 136) {
                                if (script[1] == 4) {
                                        visit_.AddTask(new int[]{
                                                                0, script[2] - script[1] + 2
                                                        });
                                }
                        } else if (model.id_ == 138) {
                                // While the visit time is more than 36 below the chip's use time,
                                // the first queued task has its second value zeroed on every step.
                                if (this.visitTime_ < model.useTime_ - 36) {
                                        if (visit_.GetTaskSize() > 0) {
                                                int[] task = (int[])visit_.task_.FirstElement();
                                                task[1] = 0;
                                        }
                                }
                        } else if (model.id_ == 66) {
                                // Chip 66 pays money instead of the usual charge and satisfaction,
                                // and only on the charge step.
                                if (usePayIndex != -1 && script[1] == usePayIndex) {
                                    // The amount is 20% of the character's money, integer-divided
                                    // (30000 gives 6000), and then passed through ClampMin with
                                    // 5000.
                                    int money = AppData.ClampMin((this.GetCharacter().GetMoney() * 20) / 100, 5000);
                                        money_ += money;
                                        
                                        // The effect is drawn 6 above the head top, and 10 higher
                                        // again when a bubble is visible. Because && binds tighter
                                        // than ||, that means a bubble past its delay, or any
                                        // bubble currently being drawn.
                                        int py = this.headTopY_ - 6;
                                        if (fukidashiNo_ != -1 && fukidashiDelay_ <= 0 || drawFukidashiNo_ != -1) {
                                                py -= 10;
                                        }
                                        int[] cl = map_.GetCellLocation((int)x_, (int)y_);
                                        apdat_.AddEffectSurplus(map_.type_, deck_, cl[0], cl[1], this.headCenterX_, py, money);
                                        
                                    // Save counter 81 counts these payouts across the game.
                                    apdat_.save_.ints[81]++;
                    
                    // Event 237 fires once: when it has not happened yet, at least 5 payouts are
                    // counted, and save value 6 passes BitUtil.Check with 4.
                    if (! apdat_.CheckAlreadyEvent(237) && apdat_.save_.ints[81] >= 5 && 
                        BitUtil.Check(apdat_.save_.ints[6], 4)
                        ) {
                        apdat_.ExecEvent(237, null, null);
                    }
                                    
                                }
                // Returning here skips PayVisitCharge and PayVisitSatisfaction for chip 66.
                return script[2] != -1 && script[1] > script[2];
                        }
                        
                        // Shared pay points: each fires on exactly one step, the step equal to its
                        // index, so an index the counter never reaches (such as int.MaxValue)
                        // never pays.
                        if (usePayIndex != -1 && script[1] == usePayIndex) {
                                this.PayVisitCharge(visit_);
                        }
                        if (satisfactionPayIndex != -1 && script[1] == satisfactionPayIndex) {
                                this.PayVisitSatisfaction(visit_);
                        }
                        
                        // On chip 138's charge step, after the charge is paid, the effect comes
                        // from the first data value of the item chosen in visit_.specialSetting_.
                        if (usePayIndex != -1 && script[1] == usePayIndex && model.id_ == 138) {
                        
                                int itemId = apdat_.itemData_[visit_.specialSetting_].data_[0][0];
                                
                                // Item 2 adds 150 exchange points.
                                if (itemId == 2) {
                                        this.AddExchangePoint(150);
                                }
                                // Item 4 adds 300 exchange points.
                                if (itemId == 4) {
                                        this.AddExchangePoint(300);
                                }
                                // Item 5 sets enchant_ to 0. Update counts enchant time only when
                                // enchant_ is 1, so no timer runs.
                                if (itemId == 5) {
                                        this.enchant_ = 0;
                                        this.enchantTime_ = 0;
                                }
                                // Item 6 starts enchant 1, which Update ends after 600 ticks. It
                                // also raises aura by 5, and auraTime_ -1 stops Update's aura
                                // countdown, so that aura stays until something else changes it.
                                if (itemId == 6) {
                                        this.enchant_ = 1;
                                        this.enchantTime_ = 0;
                                        this.auraLevel_ = this.auraLevel_ + 5;
                                        this.auraTime_ = -1;
                                        
                                            // Costs one whole exchange unit when there is one;
                                            // otherwise the fractional part is zeroed instead.
                                            if (this.exchange_ >= 1) {
                                                this.exchange_--;
                                            } else {
                                                this.exchangeDeciaml_ = 0;
                                            }
                                } 
                        }
                        
                        // Completion test: with script[2] = 115, the call that raises the counter
                        // to 116 is the first to return true.
                        return script[2] != -1 && script[1] > script[2];
                }
                
        
                /// <summary>
                /// Called each tick while the human is on a chip. Visit tick 1 sets up the whole
                /// use by queuing commands and skips Action. On every other tick the aura decays
                /// and Action decides what happens next, sending the human home when it reports
                /// nothing to do.
                /// </summary>
                public void VisitAction() {
                        //人がchip使用中の時の処理
                        
                        ChipModel model = visit_.model_;
                        
                        // Chip 143 is never counted as a use and clears the last-visited model,
                        // returning before any aura decay or Action call.
                        if (model.id_ == 143) {
                                this.lastVisitModel_ = -1;
                                return;
                        }
                        
                        // useNum_ and lastVisitModel_ change only on the first tick of a visit, so
                        // each visit counts once.
                        if (visitTime_ == 1) {
                                model.useNum_++;
                                this.lastVisitModel_ = model.id_;
                        }
                        
                        bool isScript = false;
                        if (visitTime_ == 1) {
                                int useTime  = model.useTime_;
                                int usePayTime = -1;
                                int satisfactionPayTime = -1;
                                    // Default pay steps are 80% and 30% of the use time,
                                    // integer-divided: a use time of 100 gives charge at 80 and
                                    // satisfaction at 30.
                                    usePayTime = useTime * 80 / 100;
                                    satisfactionPayTime = useTime * 30 / 100;
                                
                                // Empties this node's arguments at the start of every visit, so
                                // Visit's readiness check fails until new arguments are stored for
                                // the node.
                                if (this.queueBaseNode_ < visit_.nodeArgs_.Length && visit_.nodeArgs_[this.queueBaseNode_].Length > 0) {
                                        visit_.nodeArgs_[this.queueBaseNode_] = new int[0];
                                }
                                
                                
                                // VisitTalk's result is only used here to record a partner in the
                                // exam log when the character has FLAG_TRUNK.
                                Human partner = VisitTalk();
                                
                                data.Character character = this.GetCharacter();
                                
                                if (character.Check(FLAG_TRUNK)) {
                                    apdat_.examLog_[0].Init(visit_, this, 0, null, partner == null ? -1 : partner.characterIndex_, partner != null);
                                }
                                
                                // Chip 3 uses a fixed time of 115: charge at 115*90/100 = 103,
                                // satisfaction at 115*40/100 = 46, and a task at 100 tagged with
                                // the queue node.
                                if (model.id_ == 3) {
                                        useTime = 115;
                                        usePayTime = useTime * 90 / 100;
                                        satisfactionPayTime = useTime * 40 / 100;
                                        visit_.AddTask(new int[]{0, useTime - 15 , queueBaseNode_});
                                        this.AddCommandVisit(usePayTime, satisfactionPayTime, useTime);
                                        
                                } else if (model.id_ == 65) {
                                        // Chip 65 uses 87: charge at 78, satisfaction at 26, a
                                        // task at 72, and a visit length of 92 (87 + 5).
                                        useTime = 87;
                                        usePayTime = useTime * 90 / 100;
                                        satisfactionPayTime = useTime * 30 / 100;
                                        visit_.AddTask(new int[]{0, useTime - 15 , queueBaseNode_});
                                        this.AddCommandVisit(usePayTime, satisfactionPayTime, useTime + 5);
                                        
                                } else if (model.id_ == 77 || model.id_ == 16) {
                                        // Splits the chip's registered items that still have a use
                                        // count above 0 into category 4 items (v) and all others
                                        // (v2). Each random pick below expects its list to hold at
                                        // least one item.
                                        Vector v = new Vector();
                                        Vector v2 = new Vector();
                                        for (int i2 = 0; i2 < model.registEnableItems_.Length; i2++) {
                                                int itemId = model.registEnableItems_[i2];
                                                ItemData item = apdat_.itemData_[itemId];
                                                
                                                {
                                                        if (model.itemUseNum_[itemId] > 0) {
                                                                if (item.category_ == 4) {
                                                                        v.AddElement(new JInteger(itemId));
                                                                } else {
                                                                        v2.AddElement(new JInteger(itemId));
                                                                }
                                                        }
                                                }
                                        }                               
                                        // Chip 77 orders one random non-category-4 item and queues
                                        // a visit whose pay steps are int.MaxValue.
                                        if (model.id_ == 77) {
                                                int itemId = ((JInteger)v2.ElementAt(AppData.Random(v2.Size()))).IntValue();
                                                this.AddCommandWait(5);
                                                this.AddCommandOrder(itemId);
                                                this.AddCommandVisit(int.MaxValue, int.MaxValue);
                                                
                                                if (character.Check(FLAG_TRUNK)) {
                                                        apdat_.examLog_[0].item_ = new int[]{itemId};
                                                }
                                                
                                        }
                                        
                                        // Chip 16 orders twice: a category 4 item with no pay
                                        // steps, then another item with int.MaxValue pay steps.
                                        // The exam log records both ids in order.
                                        if (model.id_ == 16) {
                                                int eatItemId = ((JInteger)v.ElementAt(AppData.Random(v.Size()))).IntValue();
                                                int drinkItemId = ((JInteger)v2.ElementAt(AppData.Random(v2.Size()))).IntValue();
                                                
                                                this.AddCommandWait(5);
                                                this.AddCommandOrder(eatItemId);
                                                this.AddCommandVisit(-1, -1);
                                                
                                                this.AddCommandWait(5);
                                                this.AddCommandOrder(drinkItemId);
                                                this.AddCommandVisit(int.MaxValue, int.MaxValue);
                                                
                                                if (character.Check(FLAG_TRUNK)) {
                                                        apdat_.examLog_[0].item_ = new int[]{eatItemId, drinkItemId};
                                                }
                                                
                                        }
                                        
                                } else if (model.id_ == 56) {
                                        // Chip 56 picks from every stocked registered item, with
                                        // no category split.
                                        Vector v = new Vector();
                                        for (int i2 = 0; i2 < model.registEnableItems_.Length; i2++) {
                                                int enableItemId = model.registEnableItems_[i2];
                                                if (model.itemUseNum_[enableItemId] > 0) {
                                                        v.AddElement(new JInteger(enableItemId));
                                                }
                                        }
                                        int orderItemId = ((JInteger)v.ElementAt(AppData.Random(v.Size()))).IntValue();
                                        // Outside Japanese, the random pick is replaced by item
                                        // 26.
                                        if (! Language.Japanese()) {
                                            orderItemId = 26;
                                        }
                                    
                                        this.AddCommandWait(5);
                                        this.AddCommandOrder(orderItemId);
                                        this.AddCommandVisit(int.MaxValue, int.MaxValue);
                                        
                                        if (character.Check(FLAG_TRUNK)) {
                                                apdat_.examLog_[0].item_ = new int[]{orderItemId};
                                        }
                                        
                                } else if (model.id_ == 59) {
                                    // FLAG_POKER is cleared at once. It is then switched on by a
                                    // queued command only for the second order and visit, and
                                    // switched off after them, so only the second round runs with
                                    // the flag.
                                    flag_ = BitUtil.Off(flag_, Human.FLAG_POKER);
                                    this.AddCommandWait(5);
                                        this.AddCommandOrder(0);
                                        this.AddCommandVisit(-1, -1);
                                        
                                        this.AddCommandFlagOn(Human.FLAG_POKER);
                                        this.AddCommandOrder(0);
                                        this.AddCommandVisit(int.MaxValue, int.MaxValue);
                                        
                                        this.AddCommandFlagOff(Human.FLAG_POKER);
                                
                                } else if (model.id_ == 60) {
                                        // Chip 60 queues only a visit without pay steps; the
                                        // roulette itself is queued by Visit.
                                        this.AddCommandWait(5);
                                        this.AddCommandVisit(-1, -1);
                                
                                } else if (model.id_ == 4) {
                                        // Chip 4 uses the first entry of node table 1 as a queue
                                        // to walk. The human changes state to 0, runs that node
                                        // queue, changes to state 3, then runs Regi(0), and the
                                        // queue is cleared last.
                                        this.AddCommandWait(5);
                                        this.AddCommandGetCommodity(0);
                                        int[] node = model.nodeTable_[1][0];
                                        
                                                this.AddCommandState(0, false);
                                                this.AddCommandStartNodeQueue(node[0]);
                                                this.AddCommandState(3, false);
                                        this.AddCommandRegi(0);
                                        this.AddCommandClearQueue();
                                        
                                } else if (model.id_ == 76) {
                                        // Chip 76 picks a random stocked item and hands it to the
                                        // vendor command.
                                        Vector v3 = new Vector();
                                        for (int i3 = 0; i3 < model.registEnableItems_.Length; i3++) {
                                                int enableItemId = model.registEnableItems_[i3];
                                                if (model.itemUseNum_[enableItemId] > 0) {
                                                        v3.AddElement(new JInteger(enableItemId));
                                                }
                                        }
                                        int itemId = ((JInteger)v3.ElementAt(AppData.Random(v3.Size()))).IntValue();
                                        
                                        this.AddCommandVendor(itemId);
                                        
                                        if (character.Check(FLAG_TRUNK)) {
                                                apdat_.examLog_[0].item_ = new int[]{itemId};
                                        }
                        
                                } else if (model.id_ == 30) {
                                        // Chip 30 picks a random stocked item and reads it.
                                        Vector v = new Vector();
                                        for (int i2 = 0; i2 < model.registEnableItems_.Length; i2++) {
                                                int enableItemId = model.registEnableItems_[i2];
                                                if (model.itemUseNum_[enableItemId] > 0) {
                                                        v.AddElement(new JInteger(enableItemId));
                                                }
                                        }
                                        int itemId = ((JInteger)v.ElementAt(AppData.Random(v.Size()))).IntValue();
                                        
                                        this.AddCommandRead(itemId, true);
                                        
                                        if (character.Check(FLAG_TRUNK)) {
                                                apdat_.examLog_[0].item_ = new int[]{itemId};
                                        }
                                
                                } else if (model.id_ == 58) {
                                        // Chip 58 queues only the slot command.
                                        this.AddCommandSlot();
                                
                                } else if (model.id_ == 53) {
                                        // Chimpan and Bririlin characters get their own actions on
                                        // chip 53; everyone else golfs.
                                        if (character.IsChimpan()) {
                                                this.AddCommandChimpanGolf();
                                        } else if (character.IsBririlin()) {
                                                this.AddCommandBririlinStandSleep();
                                        } else {
                                                this.AddCommandGolf(true);
                                        }
                                
                                } else if (model.id_ == 133) {
                                        // The two tables alternate: node 0 looks at node 1, node 1
                                        // looks at node 0, and node 2 looks at node 1.
                                        int useTable = ((this.queueBaseNode_ + 1) % 2);
                                        Human partner_ = apdat_.GetNodeHuman(visit_, useTable);
                                        // Pairs only when someone is at the other node and that
                                        // human's first script is still a single dance. The
                                        // partner's script is then cleared and replaced, so the
                                        // first to arrive dances alone until a second arrives and
                                        // switches both to the pair dance.
                                        if (partner_ == null || partner_.visitNode_ != useTable || partner_.GetFirstScript() == null || partner_.GetFirstScript()[0] != SCR_DANCE_SINGLE) {
                                                this.AddCommandDanceSingle();
                                        } else {
                                                this.AddCommandDancePair();
                                                partner_.ClearScript();
                                                partner_.AddCommandDancePair();
                                                if (character.Check(FLAG_TRUNK)) {
                                                        apdat_.examLog_[0].partner_ = partner_.characterIndex_;
                                                }
                                        }               
                                        
                                } else if (model.id_ == 31) {
                                        if (character.IsChimpan()) {
                                                this.AddCommandChimpanStandBanana();
                                        } else if (character.IsBririlin()) {
                                                this.AddCommandBririlinStandSleep();
                                        } else {
                                                int useTable = (this.queueBaseNode_ + 1) % 2;
                                                Human partner_ = apdat_.GetNodeHuman(visit_, useTable);
                                                // Uses the same pairing rule as the dance, with
                                                // tennis scripts. Characters that are Chimpan or
                                                // Bririlin never pair.
                                                if (partner_ == null || partner_.visitNode_ != useTable || partner_.GetFirstScript() == null || partner_.GetFirstScript()[0] != SCR_TENNIS_SINGLE) {
                                                        this.AddCommandTennisSingle();
                                                } else {
                                                        this.AddCommandTennisPair();
                                                        partner_.ClearScript();
                                                        partner_.AddCommandTennisPair();
                                                        if (character.Check(FLAG_TRUNK)) {
                                                                apdat_.examLog_[0].partner_ = partner_.characterIndex_;
                                                        }
                                                }
                                        
                                }
                                
                                }
                                
                                else if (model.id_ == 66) {
                                                // Chip 66 pays on the step 10 before the model's own
                                                // use time, with no satisfaction step. Visit then
                                                // turns that step into a money payout.
                                                usePayTime = model.useTime_ - 10;
                                                this.AddCommandVisit(usePayTime, -1);
                                }
                                
                                else if (model.id_ == 138) {
                                        // Chip 138 logs the special setting as its item and uses
                                        // the default 80%/30% pay steps.
                                        if (character.Check(FLAG_TRUNK)) {
                                                apdat_.examLog_[0].item_ = new int[]{visit_.specialSetting_};
                                        }
                                        this.AddCommandVisit(usePayTime, satisfactionPayTime);
                                        
                                } else if (model.id_ == 55 && character.IsChimpan()) {
                                        // Chip 55 has special actions only for Chimpan and
                                        // Bririlin; other characters reach the final default
                                        // branch.
                                        this.AddCommandChimpanSitBanana();
                                } else if (model.id_ == 55 && character.IsBririlin()) {
                                        this.AddCommandBririlinSitSleep();
                                } else if (model.id_ == 134) {
                                        // With exactly one of item 36 in use, the sunbath drink is
                                        // taken when Random(4) returns 0. With two or more it is
                                        // taken when Random(2) returns 0. Otherwise a normal visit
                                        // with default pay steps is queued.
                                        if (model.itemUseNum_[36] == 1 && AppData.Random(4) == 0) {
                                                this.AddCommandSunbathDrink(36);
                                        } else if (model.itemUseNum_[36] >= 2 && AppData.Random(2) == 0) {
                                                this.AddCommandSunbathDrink(36);
                                        } else {                
                                                this.AddCommandVisit(usePayTime, satisfactionPayTime);
                                        }
                                } else {
                                        // Every chip not listed above gets a plain visit with the
                                        // default 80%/30% pay steps.
                                        this.AddCommandVisit(usePayTime, satisfactionPayTime);
                                }
                                isScript = true;
                        }
                        
                        // Runs on every tick of the visit except the first.
                        if (!isScript) {
                                //aura_levelを減らす
                                if (auraLevel_ > 0) {
                                        // Level 1 is never decremented here. It restarts a 20-tick
                                        // countdown instead, which Update uses to drop the aura to
                                        // 0, so level 1 lasts as long as these calls keep
                                        // resetting it. Higher levels drop by one per call.
                                        if (auraLevel_ == 1) {
                                                auraTime_ = 20;
                                        } else {
                                                auraLevel_--;
                                        }
                                }
                                
                                // Action is consulted only after the first tick, and a false
                                // result sends the human home.
                                bool res = Action();
                                //できる事がない場合は、帰る
                                if (! res) {
                                        ReturnHome();
                                }
                        }
                }
        
        
                /// <summary>
                /// One tick of a human. It returns false as soon as Script returns false, leaving
                /// movement, animation and the satisfaction drip untouched for that tick. The
                /// velocity must be set again every tick, because it is applied and then zeroed
                /// near the end.
                /// </summary>
                public bool Update(int index) {
                        //人の行動
                        
                        this.overwriteSeb_ = -1;
                        
                        //フォロワーのリストの整理（フォロワーがフォローしてなかったら削除）
                        if (type_ == 1) {
                                // For type 1 humans, drops followers whose follow_ no longer
                                // points here. The walk goes from the end so that removals do not
                                // shift entries not yet visited.
                                if (this.followers_ != null && this.followers_.Size() > 0) {
                                        for (int i = this.followers_.Size() - 1; i >= 0; i--) {
                                                // Guards the index in case a removal has shrunk the
                                                // vector below i.
                                                if (i < this.followers_.Size()) {
                                                        Human follower = (Human)this.followers_.ElementAt(i);
                                                        if (follower.follow_ != this) {
                                                                this.followers_.RemoveElement(follower);
                                                        }
                                                }
                                                
                                        }
                                        // With no followers left the trace buffer is dropped,
                                        // which also stops any follower from tracking it, since
                                        // the follow branch needs traceRecords_.
                                        if (this.followers_.Size() == 0) {
                                                traceRecords_ = null;
                                        }
                                }
                        }
                        
                        // Enchant 1 ends after 600 ticks by becoming -1.
                        if (enchant_ == 1) {
                                this.enchantTime_++;
                                if (this.enchantTime_ >= 600) {
                                        this.enchant_ = -1;
                                }
                        }
                        
                        data.Character character = this.GetCharacter();
                        
                        // The post-decrement compares the old delay. A delay of 2 shows time
                        // counting from the third tick, and the bubble clears when fukidashiTime_
                        // reaches its maximum.
                        if (this.fukidashiNo_ != -1) {
                                if (this.fukidashiDelay_-- <= 0) {
                                        if (++this.fukidashiTime_ >= this.fukidashiTimeMax_) {
                                                this.fukidashiNo_ = -1;
                                        }
                                }
                        }
                        
                        // A countdown of -1 means the aura does not expire. Otherwise the aura
                        // level and countdown are reset together when the countdown reaches 0.
                        if (this.auraLevel_ != 0 && this.auraTime_ != -1) {
                                if (--this.auraTime_ <= 0) {
                                        this.auraLevel_ = 0;
                                        this.auraTime_ = -1;
                                }
                        }
                        
                        // For an exam character with FLAG_TRUNK in exam section 3 who has lodged
                        // at least one day on map type 0 and follows no one, FLAG_RETURN is set
                        // once the hour passes 7. This does not happen while on an excursion or
                        // while visiting chip 143.
                        if (character.Check(Human.FLAG_TRUNK) && apdat_.examSection_ == 3 && this.lodgingDays_ >= 1 && map_.type_ == 0 && this.follow_ == null) {
                                // Whole hours, taking GetTime() in seconds; hour > 7 means from
                                // 8:00.
                                int hour = apdat_.GetTime() / (60 * 60);
                                if (7 < hour && this.excursion_ == null && this.follow_ == null) {
                                        if (this.visit_ == null || this.visit_.model_.id_ != 143) {
                                                this.flag_ |= Human.FLAG_RETURN;
                                        }
                                }
                        }
                        
                        // State 13 advances its frame here, before Script, and the frame chain
                        // further down leaves it alone.
                        if (this.state_ == 13) {
                                this.frame_++;
                        }
                        
                        // Everything below runs only when Script reports that the human is still
                        // active.
                        bool isScript = this.Script();
                        if (!isScript) {
                                return false;
                        }
                        
                        // While visiting chips 134, 132 or 131, flag bit 1 is set and the wait is
                        // refilled to 20 every tick. On any other chip the flag is cleared at
                        // once.
                        if (this.state_ == 3 && this.visit_ != null) {
                                int mcid = this.visit_.model_.id_;
                                this.flag_ = BitUtil.Off(this.flag_, 1);
                                this.clothingWait_ = 0;
                                
                                if (mcid == 134 || mcid == 132 || mcid == 131) {
                                        this.flag_ |= 1;
                                        this.clothingWait_ = 20;      
                                }
                                
                        }
                        
                        // The refilled 20 drops to 19 in the same tick, so after the last tick on
                        // such a chip the bit stays on until the 19th tick after it.
                        if (--this.clothingWait_ <= 0) {
                                this.flag_ = BitUtil.Off(this.flag_, 1);
                                this.clothingWait_ = 0;
                        }
                        
                        // Only type 2 humans avoid one another, and only while they are moving.
                        if (type_ == 2) {
                        
                                if (this.vx_ != 0 || this.vy_ != 0) {
                                        //人の先から、直線上に他の人物がいないか探す。いた場合、移動しない
                                        int[] topViewLoc = apdat_.TransormTopView((int)this.x_, (int)this.y_);
                                        int myPX = topViewLoc[0];
                                        int myPY = topViewLoc[1];
                                        // The velocity goes through the same top-view transform as
                                        // positions, giving the step in top-view space.
                                        topViewLoc = apdat_.TransormTopView((int)this.vx_, (int)this.vy_);
                                        int myVX = topViewLoc[0];
                                        int myVY = topViewLoc[1];
                                        
                                        // Each human is treated as a box 44 wide and 52 deep
                                        // (21*2+10) in top-view space.
                                        int chara_width = 44;
                                        int chara_height = 21 * 2 + 10;
                                        
                                        int openDeck = this.map_.GetOpenDeck();
                                        for (int i = 0; i < this.map_.humans_[2].Size(); i++) {
                                                Human man2 = (Human)this.map_.humans_[2].ElementAt(i);
                                                
                                                if (man2 != this) {
                                                        if (man2.state_ != 11 && man2.state_ != 1 && man2.state_ != 18) {
                                                                // Humans on different decks skip the check only when
                                                                // one of the two is on the open deck; other deck
                                                                // differences still collide.
                                                                if ((this.deck_ == openDeck || man2.deck_ == openDeck) && this.deck_ != man2.deck_) {
                                                                        //違う階にいれば、衝突判定をしない
                                                                        continue;
                                                                }
                                                                        topViewLoc = apdat_.TransormTopView((int)man2.x_, (int)man2.y_);
                                                                        int transX = topViewLoc[0];
                                                                        int transY = topViewLoc[1];
                                                                        
                                                                        int transNextX = myPX + myVX;
                                                                        int transNextY = myPY + myVY;
                                                                        // The boxes overlap when the next top-view position
                                                                        // is within 44 in x and 52 in y of the other human.
                                                                        if (transNextX <= transX + chara_width && transNextY <= transY + chara_height && 
                                                                                transNextX + chara_width >= transX && transNextY + chara_height >= transY
                                                                        ) {
                                                                                // The human stops only if the step brings them
                                                                                // closer. At 0,0 with the other at 30,0: stepping +5
                                                                                // gives 625 < 900, so they stop; stepping -5 gives
                                                                                // 1225, so they keep moving. The first blocking
                                                                                // human ends the search.
                                                                                int mdis = ((myPX - transX) * (myPX - transX)) + ((myPY - transY) * (myPY - transY));
                                                                                int nextmdis = ((myPX + myVX - transX) * (myPX + myVX - transX)) + ((myPY + myVY - transY) * (myPY + myVY - transY));
                                                                                if (nextmdis < mdis) {
                                                                                        vx_ = 0;
                                                                                        vy_ = 0;
                                                                                        break;
                                                                                }
                                                                                
                                                                        }
                                                        }
                                                }
                                                
                                        }
                                }
                        }
                        
                        // extF is the frame step for a moving state-0 human.
                        int extF = 1;
                        
                        // Followers with flag 64 replay the leader's recorded trail. This starts
                        // only once the leader has recorded more than 6 entries per place in line,
                        // counting this follower's.
                        if (this.follow_ != null && this.Check(64) && this.follow_.traceRecords_ != null && this.follow_.traceRecords_.Length > 0 && (this.followIndex_ + 1) * 6 < this.follow_.traceRecordNum_) {
                                //フォローしてくる人に追従
                                int traceRecordIndex = ((this.follow_.traceRecordIndex_) - ((this.followIndex_ + 1) * 6) + this.follow_.traceRecords_.Length) % this.follow_.traceRecords_.Length;
                                // The trace buffer is a ring, and each follower reads 6 entries
                                // further back per place in line. With 60 slots, write index 3 and
                                // followIndex_ 1, the entry read is (3 - 12 + 60) % 60 = 51. Each
                                // entry holds map type, deck, x and y.
                                int[] tr = this.follow_.traceRecords_[traceRecordIndex];
                                // A record on another deck or map is jumped to directly instead of
                                // walked to.
                                if (this.map_.type_ != tr[0] || this.deck_ != tr[1]) {
                                        this.deck_ = tr[1];
                                        this.x_ = tr[2];
                                        this.y_ = tr[3];
                                        
                                        // Changing map moves this human from the old map's lists
                                        // into the new map's all-humans list and type list. The
                                        // position history is then restarted there.
                                        if (this.map_.type_ != tr[0]) {
                                                this.map_.allHumans_.RemoveElement(this);
                                                this.map_.humans_[this.type_].RemoveElement(this);
                                                
                                                this.map_ = apdat_.maps_[tr[0]];
                                                
                                                this.map_.allHumans_.AddElement(this);
                                                this.map_.humans_[this.type_].AddElement(this);
                                                
                                                this.positionListNum_ = 0;
                                                this.RecordPosition();
                                        }
                                } else {
                                        //ここは正確な移動座標ではないが、3dの遠近感だけなので許容
                                        this.vx_ = tr[2] - (int)this.x_;
                                        this.vy_ = tr[3] - (int)this.y_;
                                        // The step toward the recorded point is capped at 1.5
                                        // times the move speed. With speed 2 the cap is 3, so a
                                        // gap of 6, 8 (length 10) becomes 1.8, 2.4.
                                        float speed = this.GetMoveSpeed() * 1.5f;
                                        if (speed * speed < this.vx_ * this.vx_ + this.vy_ * this.vy_) {
                                                Vector3D normalVec = new Vector3D(this.vx_, 0, this.vy_);
                                                normalVec.Normalize();
                                                this.vx_ = normalVec.GetX() * speed;
                                                this.vy_ = normalVec.GetZ() * speed;
                                        }
                                }
                        }
                        
                        // Animation frame per state. State 0 animates only while moving, except
                        // character 9, which animates every tick.
                        if (state_ == 0) {
                                if (this.characterIndex_ == 9) {
                                        // The modulo wraps the frame counter long before int
                                        // overflow.
                                        this.frame_ = (this.frame_ + 1) % 1073741823;
                                } else if (vx_ != 0 || vy_ != 0) {
                                        this.frame_ = (this.frame_ + extF) % 1073741823;
                                }
                        } else if (state_ == 15) {
                                this.frame_ = (this.frame_ + 1) % 1073741823;
                        } else if (state_ == 2) {
                                this.frame_ = 0;
                        } else if (state_ == 12) {
                                // State 12 advances the frame by one, and by two when save value
                                // 80 is at least 1. For type 1 humans, the home's check-in frame
                                // is reset and its building list refreshed after each single step
                                // that lands on frame 30.
                                this.frame_++;
                                if (type_ == 1) {
                                        if (this.frame_ == 30) {
                                                if (this.home_ != null) {
                                                        this.home_.checkInFrame_ = 0;
                                                        this.home_.map_.UpdateBuildingList(this.home_);
                                                }
                                        }
                                }

                                
                                // The extra step repeats the frame-30 check, so a double step that
                                // lands on 30 is still seen.
                                if (apdat_.save_.ints[80] >= 1) {
                                        this.frame_++;
                                        if (type_ == 1) {
                                                if (this.frame_ == 30) {
                                                        if (this.home_ != null) {
                                                                this.home_.checkInFrame_ = 0;
                                                                this.home_.map_.UpdateBuildingList(this.home_);
                                                        }
                                                }
                                        }
                                }
                                
                                // With save value 80 at least 2, any frame from 20 to 39 jumps
                                // ahead by 20. For example, 18 becomes 20 after the two steps and
                                // then 40.
                                if (apdat_.save_.ints[80] >= 2) {
                                        if (20 <= frame_ && frame_ < 40) {
                                                frame_ += 20;
                                        }
                                }
                                
                        } else if (state_ == 3 && this.visit_ != null) {
                                // Visiting in state 3, and states 14, 7 and 17, simply count
                                // frames. State 13 was already advanced before Script.
                                this.frame_++;
                        } else if (state_ == 13) {
                        } else if (state_ == 14) {
                                this.frame_++;
                        } else if (state_ == 7) {
                                this.frame_++;
                        } else if (state_ == 17) {
                                this.frame_++;
                        } else {
                                // Any other state, including state 3 without a visit, restarts its
                                // animation at frame 0.
                                this.frame_ = 0;
                        }
                        
                        //方向を内部変数に保持しておく
                        if (this.vx_ != 0 || this.vy_ != 0) {
                                // Facing is chosen from two skewed axes with a 22:11 ratio: d1 =
                                // vx + 2*vy and d2 = vy - vx/2. A velocity of 4, 0 gives d1 4 and
                                // d2 -2, so facing 1. A velocity of 0, -3 gives d1 -6, so facing
                                // 3. A velocity of 2, -1 gives d1 0 and d2 -2, so facing 0.
                                float d1 = this.vx_ + this.vy_ * 22f / 11f;
                                float d2 = this.vy_ - this.vx_ * 11f / 22f;

                                float d3 = System.Math.Abs(d1);
                                float d4 = System.Math.Abs(d2);

                                // When both magnitudes are equal the previous direction is kept.
                                if (d3 > d4) {
                                        if (d1 < 0) {
                                                this.dir_ = 3;
                                        } else {
                                                this.dir_ = 1;
                                        }
                                } else if (d3 < d4) {
                                        if (d2 < 0) {
                                                this.dir_ = 0;
                                        } else {
                                                this.dir_ = 2;
                                        }
                                }
                        }
                        
                        // The chip under the human before moving, compared with the chip after
                        // moving further down.
                        MapChip t1 = this.map_.GetMapChip(this.deck_, this.x_, this.y_);
                        
                        // The velocity is applied here, once per tick, after collision and follow
                        // adjustments.
                        this.x_ += this.vx_;
                        this.y_ += this.vy_;
                        
                        // Character 9 carries followers that have FLAG_CLIMB_HELI by the same
                        // velocity.
                        if (characterIndex_ == 9 && this.followers_ != null) {
                                for (int i = 0; i < this.followers_.Size(); i++) {
                                        Human human = (Human)this.followers_.ElementAt(i);
                                        if (human.Check(Human.FLAG_CLIMB_HELI)) {
                                                human.x_ += this.vx_;
                                                human.y_ += this.vy_;
                                        }
                                }
                        }
                        
                        // Only a human with followers records its trail, and only on ticks when it
                        // moves.
                        if (this.followers_ != null) {
                                if (this.vx_ != 0 || this.vy_ != 0) {
                                        this.RecordTrace();
                                }
                        }
                        
                        MapChip t2 = this.map_.GetMapChip(this.deck_, this.x_, this.y_);
        // A type 1 human entering a different chip whose model type is 1 gains that chip's
        // exchange value once on entry. Standing on it gives nothing more.
        if (type_ == 1 && t1 != t2 && t2 != null && t2.GetModelType() == 1) {
                this.AddExchangePoint(t2.exchange_);
        }
                        
                        
                        // The velocity lasts one tick, so Script or the follow logic has to set it
                        // again on the next tick.
                        this.vx_ = 0;
                        this.vy_ = 0;
                        
                        //満足ポイント追加
                        if (this.addSatisfactionFrame_ > 0) {
                                // A positive addSatisfactionFrame_ is a running counter. Each time
                                // it reaches SCR_IDLE, part of the pending value is moved into
                                // satisfaction and the counter is set back to 20 to wait again.
                                this.addSatisfactionFrame_++;
                                if (this.addSatisfactionFrame_ >= Human.SCR_IDLE && this.addSatisfactionValue_ != 0) {
                                        // Each step moves a fifth of the pending value, truncated
                                        // toward zero: 23 moves 4 and leaves 19, then 19 moves 3
                                        // and leaves 16. Once a fifth truncates to 0 (pending
                                        // between -4 and 4), ClampMax(1, value) or ClampMin(-1,
                                        // value) supplies the step instead.
                                        int delta = this.addSatisfactionValue_ / 5;
                                        if (delta == 0) {
                                                if (0 < this.addSatisfactionValue_) {
                                                        delta = AppData.ClampMax(1, this.addSatisfactionValue_);
                                                }
                                                if (this.addSatisfactionValue_ < 0) {
                                                        delta = AppData.ClampMin(-1, this.addSatisfactionValue_);
                                                }
                                        }
                                        this.addSatisfactionValue_ -= delta;
                                        this.addSatisfactionFrame_ = 20;
                                        // Satisfaction is passed through ClampMin with 0 after
                                        // each step.
                                        this.satisfaction_ = AppData.ClampMin(this.satisfaction_ + delta, 0);
                                        
                                        
                                        
                                        // Normal customers also move estimation by the same step.
                                        // With fan_ at least 100, estimation is clamped with
                                        // ClampMax against its maximum. Otherwise reaching the
                                        // maximum plays the level-up effect, reports it through
                                        // AttainEstimation, and discards the rest of the pending
                                        // value.
                                        if (character.CheckNormalCustomer()) {
                                                this.estimation_ = AppData.ClampMin(this.estimation_ + delta, 0);
                                                if (character.fan_ >= 100) {
                                                        this.estimation_ = AppData.ClampMax(this.estimation_, this.estimationMax_);
                                                } else if (this.estimation_ >= this.estimationMax_) {
                        apdat_.AddEffectLevelUp(this);
                                                        apdat_.AttainEstimation(this);
                                                        this.addSatisfactionValue_ = 0;
                                                }
                                        }
                                        
                                }
                                // Once the counter reaches SCR_DANCE_SINGLE, it is set to 0 and
                                // the drip stops until something makes it positive again.
                                if (this.addSatisfactionFrame_ >= Human.SCR_DANCE_SINGLE) {
                                        this.addSatisfactionFrame_ = 0;
                                }
                        }
                        
                        // While inviteInvest_ is set, the last map cell is tracked, starting from
                        // the first cell seen.
                        if (this.inviteInvest_ != -1) {
                                int[] cl = this.map_.GetCellLocation((int)this.x_, (int)this.y_);
                                if (this.lastOnMapChip_ == null) {
                                        this.lastOnMapChip_ = new int[]{cl[0], cl[1]};
                                }
                                // Only one axis is updated per tick, x before y. A diagonal move
                                // from cell 3, 4 to 4, 5 records 4, 4 on this tick and 4, 5 on the
                                // next.
                                if (cl[0] != this.lastOnMapChip_[0]) {
                                        this.lastOnMapChip_[0] = cl[0];
                                } else if (cl[1] != this.lastOnMapChip_[1]) {
                                        this.lastOnMapChip_[1] = cl[1];
                                }
                        }
                        
                        // True means the human was processed for this tick.
                        return true;
                }
}

}
