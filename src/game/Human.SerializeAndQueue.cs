/*
 * Saves and restores a Human's state to a byte stream and runs its queueing at map chips, plus its
 * move speed and speech-bubble slots. Serialize and Deserialize walk the same fixed field order
 * with matching widths. References to buildings and other humans are stored as list indexes:
 * Deserialize keeps them in deserialize* fields, and DeserializeFinal turns them back into objects
 * once everything they point into is loaded. SetQueue chooses the destination cell and facing,
 * clears any earlier queue, and either arrives at once or queues move commands ending in a queue
 * command. ArriveQueue then picks a free node and schedules the per-type follow-up commands, and
 * ClearQueue releases the slot and updates other waiting humans' scripts.
 */
using java.util;
using java.lang;
using bririlin.unity.util;
using bririlin.common.cfg;
using main;
using data;
using System;
using java.io;

namespace game
{
	public partial class Human
	{
        /// <summary>
        /// Writes every field in a fixed order that Deserialize must read back with identical
        /// widths. Casts narrow values: an sbyte holds only -128..127 and a short -32768..32767, so
        /// larger values wrap. Building references become a map-type byte plus an index, and human
        /// references become an int index into apdat_.allHumans_.
        /// </summary>
        public void Serialize(OutputStream os)
        {
            StreamUtil.WriteByte(os, (sbyte)map_.type_);
            StreamUtil.WriteInt(os, id_);
            StreamUtil.WriteShort(os, (short)characterIndex_);
            StreamUtil.WriteByte(os, (sbyte)type_);
            StreamUtil.WriteByte(os, (sbyte)workType_);
            StreamUtil.WriteByte(os, (sbyte)customerType_);
            StreamUtil.WriteFloat(os, x_);
            StreamUtil.WriteFloat(os, y_);
            StreamUtil.WriteByte(os, (sbyte)h_);
            StreamUtil.WriteByte(os, (sbyte)deck_);
            StreamUtil.WriteFloat(os, vx_);
            StreamUtil.WriteFloat(os, vy_);
            StreamUtil.WriteByte(os, (sbyte)dir_);
            StreamUtil.WriteInt(os, frame_);
            StreamUtil.WriteInt(os, flag_);
            StreamUtil.WriteInt(os, lastVisitModel_);
            StreamUtil.WriteInt(os, headDir_);
            StreamUtil.WriteInt(os, auraLevel_);
            StreamUtil.WriteInt(os, auraTime_);
            StreamUtil.WriteInt(os, exchange_);
            StreamUtil.WriteInt(os, exchangeDeciaml_);
            StreamUtil.WriteInt(os, satisfaction_);
            StreamUtil.WriteShort(os, (short)rope_);

            StreamUtil.WriteByte(os, (sbyte)atriumFromDeck_);
            StreamUtil.WriteByte(os, (sbyte)atriumToDeck_);
            StreamUtil.WriteByte(os, (sbyte)continuousVisit_);
            StreamUtil.WriteByte(os, (sbyte)addSatisfactionValue_);
            StreamUtil.WriteByte(os, (sbyte)addSatisfactionFrame_);
            StreamUtil.WriteShort(os, (short)estimation_);
            StreamUtil.WriteShort(os, (short)estimationMax_);
            StreamUtil.WriteInt(os, visitNode_);
            StreamUtil.WriteInt(os, order_);
            StreamUtil.WriteInt(os, enchant_);
            StreamUtil.WriteInt(os, enchantTime_);

            // Each building reference is one byte of map type, or -1 when null, followed by a
            // short index into that map's buildings_ only when present. Example: home_ at index 3
            // of a map whose type_ is 1 writes byte 1 then short 3, while a null home_ writes just
            // byte -1.
            StreamUtil.WriteByte(os, (sbyte)(home_ == null ? -1 : home_.map_.type_));
            if (home_ != null) StreamUtil.WriteShort(os, (short)home_.map_.buildings_.IndexOf(home_));
            StreamUtil.WriteByte(os, (sbyte)(workshop_ == null ? -1 : workshop_.map_.type_));
            if (workshop_ != null) StreamUtil.WriteShort(os, (short)workshop_.map_.buildings_.IndexOf(workshop_));
            StreamUtil.WriteByte(os, (sbyte)(visit_ == null ? -1 : visit_.map_.type_));
            if (visit_ != null) StreamUtil.WriteShort(os, (short)visit_.map_.buildings_.IndexOf(visit_));
            StreamUtil.WriteByte(os, (sbyte)(reserve_ == null ? -1 : reserve_.map_.type_));
            if (reserve_ != null) StreamUtil.WriteShort(os, (short)reserve_.map_.buildings_.IndexOf(reserve_));
            StreamUtil.WriteShort(os, (short)visitTotalTime_);
            StreamUtil.WriteShort(os, (short)visitTime_);
            StreamUtil.WriteByte(os, (sbyte)state_);

            StreamUtil.WriteByte(os, (sbyte)queueType_);
            StreamUtil.WriteByte(os, (sbyte)queueXi_);
            StreamUtil.WriteByte(os, (sbyte)queueYi_);
            StreamUtil.WriteShort(os, (short)queueModelId_);
            StreamUtil.WriteByte(os, (sbyte)queueDirection_);
            StreamUtil.WriteByte(os, (sbyte)queueIndex_);
            StreamUtil.WriteByte(os, (sbyte)queueBaseNode_);
            StreamUtil.WriteByte(os, (sbyte)queueThisNode_);

            StreamUtil.WriteByte(os, (sbyte)lodgingDaysMax_);
            StreamUtil.WriteByte(os, (sbyte)lodgingDays_);
            StreamUtil.WriteInt(os, wakeupTime_);
            StreamUtil.WriteInt(os, bedtime_);
            StreamUtil.WriteShort(os, (short)inviteInvest_);
            StreamUtil.WriteInt(os, money_);

            StreamUtil.WriteByte(os, (sbyte)targetType_);
            StreamUtil.WriteByte(os, (sbyte)targetMap_);
            StreamUtil.WriteByte(os, (sbyte)targetDeck_);
            StreamUtil.WriteByte(os, (sbyte)targetX_);
            StreamUtil.WriteByte(os, (sbyte)targetY_);
            // The model is stored by its id_, or -1 for none. Deserialize indexes chipModels_ with
            // that value, so the round trip relies on id_ equalling the model's position in
            // chipModels_.
            StreamUtil.WriteShort(os, (short)(targetModel_ != null ? targetModel_.id_ : -1));
            // excursion_ is always looked up in map 0's buildings_, whatever map it belongs to,
            // and DeserializeFinal resolves it against map 0 as well.
            StreamUtil.WriteInt(os, apdat_.maps_[0].buildings_.IndexOf(excursion_));
            StreamUtil.WriteInt(os, apdat_.allHumans_.IndexOf(vehicle_));

            StreamUtil.WriteByte(os, (sbyte)traceRecordIndex_);
            StreamUtil.WriteByte(os, (sbyte)traceRecordNum_);
            // Trace records are a count byte, then per row five values: byte, byte, int, int,
            // byte. Only the first five entries of each row are written, and a null array writes a
            // count of 0.
            StreamUtil.WriteByte(os, (sbyte)(traceRecords_ == null? 0: traceRecords_.Length));
            if( traceRecords_ != null ){
                for (int i = 0; i < traceRecords_.Length; i++) {
                    StreamUtil.WriteByte(os, (sbyte)traceRecords_[i][0]);
                    StreamUtil.WriteByte(os, (sbyte)traceRecords_[i][1]);
                    StreamUtil.WriteInt(os, traceRecords_[i][2]);
                    StreamUtil.WriteInt(os, traceRecords_[i][3]);
                    StreamUtil.WriteByte(os, (sbyte)traceRecords_[i][4]);
                }
            }
            StreamUtil.WriteInt(os, apdat_.allHumans_.IndexOf(follow_));
            StreamUtil.WriteByte(os, (sbyte)followIndex_);
            // Followers are a count byte followed by each follower's int index in allHumans_.
            StreamUtil.WriteByte(os, (sbyte)(followers_ == null? 0:followers_.Size()));
            if (followers_ != null)
            {
                for (int i = 0; i < followers_.Size(); i++)
                {
                    Human h = (Human)followers_.ElementAt(i);
                    StreamUtil.WriteInt(os, apdat_.allHumans_.IndexOf(h));
                }
            }
            // A null excursionParam_ is written as length 0. Deserialize turns length 0 back into
            // null, so an empty array comes back as null.
            if (excursionParam_ == null)
            {
                StreamUtil.WriteByte(os, (sbyte)0);
            }else{
                StreamUtil.WriteByte(os, (sbyte)excursionParam_.Length);
                for (int i = 0; i < excursionParam_.Length; i++)
                {
                    StreamUtil.WriteInt(os, excursionParam_[i]);
                }
            }
            // A 1/0 presence flag, then every element. Deserialize reads back exactly four ints,
            // so an array written here must hold four.
            StreamUtil.WriteByte(os, (sbyte)(excursionResult_ == null? 0: 1));
            if (excursionResult_ != null) {
                for (int i = 0; i < excursionResult_.Length; i++) {
                    StreamUtil.WriteInt(os, excursionResult_[i]);
                }
            }
            // Action records are an int count, then per record a short index for its action string
            // plus the record's int points. The string index comes from the shared
            // apdat_.strTable_, and new strings are appended, so equal strings share one index.
            // Deserialize reads exactly three ints per record and needs strTable_ to hold the same
            // entries when loading.
            StreamUtil.WriteInt(os, actionRecord_.Size());
            for (int i = 0; i < actionRecord_.Size(); i++){
                object[] record = (object[])actionRecord_.ElementAt(i);
                int[] recordPoint = (int[])record[1];
                string recordAction = (string)record[0];
                int recordActionIndex = apdat_.strTable_.IndexOf(recordAction);
                if (recordActionIndex == -1)
                {
                    apdat_.strTable_.AddElement(recordAction);
                    recordActionIndex = apdat_.strTable_.Size() - 1;
                }
                StreamUtil.WriteShort(os, (short)recordActionIndex);
                for (int j = 0; j < recordPoint.Length; j++) {
                    StreamUtil.WriteInt(os, recordPoint[j]);
                }
            }
            // visitWait_ is written as a length byte and one byte per entry, so it must be
            // non-null here.
            StreamUtil.WriteByte(os, (sbyte)visitWait_.Length);
            for (int i = 0; i < visitWait_.Length; i++) {
                StreamUtil.WriteByte(os, (sbyte)visitWait_[i]);
            }
            // Scripts are written last, and Deserialize reads them last with DeserializeScripts.
            apdat_.SerializeScripts(os, script_);
        }

        /// <summary>
        /// Reads the layout Serialize writes, in the same order. Buildings and humans are not
        /// resolved here; their indexes stay in the deserialize* fields because the lists they
        /// index may still be loading, and DeserializeFinal must be called afterwards. Ends by
        /// running _setup and SetPosition on the restored position and direction.
        /// </summary>
        public void Deserialize(InputStream stream){
            // The saved map type byte is used directly as the index into maps_, so a map's type_
            // must equal its position there.
            map_ = apdat_.maps_[StreamUtil.ReadByte(stream)];
            id_ = StreamUtil.ReadInt(stream);
            characterIndex_ = StreamUtil.ReadShort(stream);
            type_ = StreamUtil.ReadByte(stream);
            workType_ = StreamUtil.ReadByte(stream);
            customerType_ = StreamUtil.ReadByte(stream);
            x_ = StreamUtil.ReadFloat(stream);
            y_ = StreamUtil.ReadFloat(stream);
            h_ = StreamUtil.ReadByte(stream);
            deck_ = StreamUtil.ReadByte(stream);
            vx_ = StreamUtil.ReadFloat(stream);
            vy_ = StreamUtil.ReadFloat(stream);
            dir_ = StreamUtil.ReadByte(stream);
            frame_ = StreamUtil.ReadInt(stream);
            flag_ = StreamUtil.ReadInt(stream);
            lastVisitModel_ = StreamUtil.ReadInt(stream);
            headDir_ = StreamUtil.ReadInt(stream);
            auraLevel_ = StreamUtil.ReadInt(stream);
            auraTime_ = StreamUtil.ReadInt(stream);
            exchange_ = StreamUtil.ReadInt(stream);
            exchangeDeciaml_ = StreamUtil.ReadInt(stream);
            satisfaction_ = StreamUtil.ReadInt(stream);
            rope_ = StreamUtil.ReadShort(stream);

            atriumFromDeck_ = StreamUtil.ReadByte(stream);
            atriumToDeck_ = StreamUtil.ReadByte(stream);
            continuousVisit_ = StreamUtil.ReadByte(stream);
            addSatisfactionValue_ = StreamUtil.ReadByte(stream);
            addSatisfactionFrame_ = StreamUtil.ReadByte(stream);
            estimation_ = StreamUtil.ReadShort(stream);
            estimationMax_ = StreamUtil.ReadShort(stream);
            visitNode_ = StreamUtil.ReadInt(stream);
            order_ = StreamUtil.ReadInt(stream);
            enchant_ = StreamUtil.ReadInt(stream);
            enchantTime_ = StreamUtil.ReadInt(stream);

            // When the map byte is -1, no index short follows, matching Serialize. In that case
            // the index field keeps its previous value, and DeserializeFinal ignores it.
            deserializeHomeMap_ = StreamUtil.ReadByte(stream);
            if (deserializeHomeMap_ != -1) deserializeHome_ = StreamUtil.ReadShort(stream);
            deserializeWorkshopMap_ = StreamUtil.ReadByte(stream);
            if (deserializeWorkshopMap_ != -1) deserializeWorkshop_ = StreamUtil.ReadShort(stream);
            deserializeVisitMap_ = StreamUtil.ReadByte(stream);
            if (deserializeVisitMap_ != -1) deserializeVisit_ = StreamUtil.ReadShort(stream);
            deserializeReserveMap_ = StreamUtil.ReadByte(stream);
            if (deserializeReserveMap_ != -1) deserializeReserve_ = StreamUtil.ReadShort(stream);

            visitTotalTime_ = StreamUtil.ReadShort(stream);
            visitTime_ = StreamUtil.ReadShort(stream);
            state_ = StreamUtil.ReadByte(stream);

            queueType_ = StreamUtil.ReadByte(stream);
            queueXi_ = StreamUtil.ReadByte(stream);
            queueYi_ = StreamUtil.ReadByte(stream);
            queueModelId_ = StreamUtil.ReadShort(stream);
            queueDirection_ = StreamUtil.ReadByte(stream);
            queueIndex_ = StreamUtil.ReadByte(stream);
            queueBaseNode_ = StreamUtil.ReadByte(stream);
            queueThisNode_ = StreamUtil.ReadByte(stream);

            lodgingDaysMax_ = StreamUtil.ReadByte(stream);
            lodgingDays_ = StreamUtil.ReadByte(stream);
            wakeupTime_ = StreamUtil.ReadInt(stream);
            bedtime_ = StreamUtil.ReadInt(stream);
            inviteInvest_ = StreamUtil.ReadShort(stream);
            money_ = StreamUtil.ReadInt(stream);

            targetType_ = StreamUtil.ReadByte(stream);
            targetMap_ = StreamUtil.ReadByte(stream);
            targetDeck_ = StreamUtil.ReadByte(stream);
            targetX_ = StreamUtil.ReadByte(stream);
            targetY_ = StreamUtil.ReadByte(stream);
            // -1 restores null, and any other value indexes chipModels_ directly.
            int targetModelId = StreamUtil.ReadShort(stream);
            if (targetModelId == -1)
            {
                targetModel_ = null;
            }
            else
            {
                targetModel_ = apdat_.chipModels_[targetModelId];
            }
            deserializeExcursion_ = StreamUtil.ReadInt(stream);
            deserializeVehicle_ = StreamUtil.ReadInt(stream);

            traceRecordIndex_ = StreamUtil.ReadByte(stream);
            traceRecordNum_ = StreamUtil.ReadByte(stream);
            // Builds a count-by-5 array from the stored count. A count of 0 gives an empty array,
            // not the null that Serialize may have started from.
            traceRecords_ = JTool.MakeArray<int[][]>(new int[]{
                (int)StreamUtil.ReadByte(stream),5
            });
            for (int i = 0; i < traceRecords_.Length; i++)
            {
                traceRecords_[i][0] = StreamUtil.ReadByte(stream);
                traceRecords_[i][1] = StreamUtil.ReadByte(stream);
                traceRecords_[i][2] = StreamUtil.ReadInt(stream);
                traceRecords_[i][3] = StreamUtil.ReadInt(stream);
                traceRecords_[i][4] = StreamUtil.ReadByte(stream);
            }
            // The follow target and follower indexes stay as raw ints until DeserializeFinal
            // resolves them.
            deserializeFollow_ = StreamUtil.ReadInt(stream);
            followIndex_ = StreamUtil.ReadByte(stream);
            deserializeFollowers_ = new int[StreamUtil.ReadByte(stream)];
            for (int i = 0; i < deserializeFollowers_.Length; i++)
            {
                deserializeFollowers_[i] = StreamUtil.ReadInt(stream);
            }
            // Cleared before reading so that a stored length of 0 leaves the field null.
            excursionParam_ = null;
            int excursionParamLen = StreamUtil.ReadByte(stream);
            if (excursionParamLen > 0)
            {
                excursionParam_ = new int[excursionParamLen];
                for (int i = 0; i < excursionParam_.Length; i++)
                {
                    excursionParam_[i] = StreamUtil.ReadInt(stream);
                }
            }
            excursionResult_ = null;
            if (StreamUtil.ReadByte(stream)==1) {
                excursionResult_ = new int[4];
                for (int i = 0; i < excursionResult_.Length; i++){
                    excursionResult_[i] = StreamUtil.ReadInt(stream);
                }
            }
            // excursionParamLen is reused as the action record count here and later as the
            // visitWait_ length. Each record is rebuilt as {string from strTable_, int[3]}.
            actionRecord_ = new Vector();
            excursionParamLen = StreamUtil.ReadInt(stream);
            for (int i = 0; i < excursionParamLen; i++)
            {
                object[] record = new object[2];
                int recordActionIndex = StreamUtil.ReadShort(stream);
                record[0] = (string)apdat_.strTable_.ElementAt(recordActionIndex);
                int[] recordArray = new int[3];
                for (int j = 0; j < recordArray.Length; j++){
                    recordArray[j] = StreamUtil.ReadInt(stream);
                }
                record[1] = recordArray;
                actionRecord_.AddElement(record);
            }
            excursionParamLen = StreamUtil.ReadByte(stream);
            visitWait_ = new int[excursionParamLen];
            for (int i = 0; i < visitWait_.Length && i < excursionParamLen; i++) {
                visitWait_[i] = StreamUtil.ReadByte(stream);
            }
            // Scripts come after every other field, and only then is derived state rebuilt from
            // x_, y_ and dir_.
            script_ = apdat_.DeserializeScripts(stream);
            _setup();
            SetPosition(x_, y_, dir_);
        }
        /// <summary>
        /// Resolves the indexes kept by Deserialize into objects. It must run after all humans and
        /// buildings are loaded, in the order they were saved, because the indexes point into
        /// allHumans_ and each map's buildings_. Every reference is nulled first, so -1 leaves it
        /// null. followers_ is rebuilt from scratch, skipping -1 entries. deserializeFollowers_ is
        /// set to null at the end, so each Deserialize pairs with exactly one call.
        /// </summary>
        public void DeserializeFinal(){
            workshop_ = null;
            home_ = null;
            visit_ = null;
            reserve_ = null;
            excursion_ = null;
            vehicle_ = null;
            follow_ = null;
            followers_ = new Vector();
            if (deserializeWorkshopMap_ != -1) workshop_ = (Building)apdat_.maps_[deserializeWorkshopMap_].buildings_.ElementAt(deserializeWorkshop_);
            if (deserializeHomeMap_ != -1) home_ = (Building)apdat_.maps_[deserializeHomeMap_].buildings_.ElementAt(deserializeHome_);
            if (deserializeVisitMap_ != -1) visit_ = (Building)apdat_.maps_[deserializeVisitMap_].buildings_.ElementAt(deserializeVisit_);
            if (deserializeReserveMap_ != -1) reserve_ = (Building)apdat_.maps_[deserializeReserveMap_].buildings_.ElementAt(deserializeReserve_);
            if (deserializeExcursion_ != -1) excursion_ = (Building)(apdat_.maps_[0].buildings_.ElementAt(deserializeExcursion_));
            if (deserializeVehicle_ != -1) vehicle_ = (Human)apdat_.allHumans_.ElementAt(deserializeVehicle_);
            if (deserializeFollow_ != -1) follow_ = (Human)apdat_.allHumans_.ElementAt(deserializeFollow_);
            for (int i = 0; i < deserializeFollowers_.Length; i++)
            {
                if (deserializeFollowers_[i] != -1) followers_.AddElement(apdat_.allHumans_.ElementAt(deserializeFollowers_[i]));
            }
            deserializeFollowers_ = null;
        }

        
		/// <summary>
		/// Forwards with offset 0 and wait time -1.
		/// </summary>
		public void SetQueue(int type, int xi, int yi, int offset)
		{
            SetQueue(type, xi, yi, 0, -1);
        }
        /// <summary>
        /// The start cell is the cell under the current position, with x_ and y_ truncated to int.
        /// </summary>
        public void SetQueue(int type, int xi, int yi, int offset, int waitTime)
		{
            int[] start = map_.GetCellLocation((int)x_, (int)y_);
            SetQueue(type, xi, yi, offset, waitTime, start[0], start[1]);
        }

        /// <summary>
        /// A wait time of 0 is turned into -1, so both mean the same. ClearQueue runs first so any
        /// earlier slot is released before new queue fields are set. For queue type 5 no route is
        /// built, the target cell stays as given and the facing is 1. Otherwise a route map is
        /// built, with the last flag false when already on the target. The target moves to the
        /// lowest chip if one is found. The facing then comes from where the front node lies.
        /// </summary>
        public void SetQueue(int type, int xi, int yi, int offset, int waitTime, int startXi, int startYi)
        {
            MapChip[][] mapChips = map_.GetDeckMapChips(deck_);
            if (waitTime == 0) waitTime = -1;
            ClearQueue();
            Map.RouteNode[][] routeMap = null;
            Map.RouteNode frontNode = null;
            if (type == 5)
            {
                queueDirection_ = 1;
            }else{
                if (startXi == xi && startYi == yi){
                    routeMap = map_.GetRouteMap(deck_, startXi, startYi, xi, yi, dir_, false);
                }else{
                    routeMap = map_.GetRouteMap(deck_, startXi, startYi, xi, yi, dir_, true);
                }
                MapChip lowest = apdat_.GetLowestMapChip(map_, routeMap, deck_, xi, yi);
                if (lowest != null)
                {
                    xi = lowest.xi_;
                    yi = lowest.yi_;
                }
                queueDirection_ = 0;
                frontNode = apdat_.GetNearNeighborNode(map_, routeMap, deck_, xi, yi, -1);
                if (frontNode != null)
                {
                    // Facing from the front node's offset: y-1 gives 0, y+1 gives 2, x-1 gives 3
                    // and x+1 gives 1; later checks win if several match. Example: target (5,7)
                    // with front node (6,7) gives 1.
                    if (frontNode.y_ == yi - 1) queueDirection_ = 0;
                    if (frontNode.y_ == yi + 1) queueDirection_ = 2;
                    if (frontNode.x_ == xi - 1) queueDirection_ = 3;
                    if (frontNode.x_ == xi + 1) queueDirection_ = 1;
                }
            }
            // With no chip at the target, the method logs (when Config.PRINT is set) and returns.
            // The queue fields stay cleared by ClearQueue and no commands are added.
            MapChip mapchip = mapChips[yi][xi];
            if (mapchip == null)
            {
                if (Config.PRINT) Log.Info("[setQueue] nullチップを歩こうとしました。" + map_.type_ + "," + deck_+":" + xi + yi, null);
                return;
            }
            queueType_ = type;
            queueModelId_ = mapchip.GetModelId();
            queueXi_ = xi;
            queueYi_ = yi;

            queueIndex_ = -1;
            queueBaseNode_ = -1;
            queueThisNode_ = -1;

            // Arrival is immediate only when already on the target cell and GetLastQueueIndex,
            // called with this human's type_, is negative. Otherwise the human gets state 0, then
            // a move, then a queue command carrying waitTime.
            if (startXi == xi && startYi == yi && apdat_.GetLastQueueIndex(map_, deck_, xi, yi, type_) < 0)
            {
                ClearScript();
                queueIndex_ = 0;
                ChangeState(0);
                ArriveQueue();
            }
            else
            {
                AddCommandState(0);
                if (type == 5)
                {
                    // Type 5 walks to the center of the chip right of the target, so that chip
                    // must exist.
                    AddCommandMoveRoute(mapChips[yi][xi+1].GetCenter(),0,0);
                }else if (frontNode!=null && frontNode.fromX_ != -1)
                {
                    int[] fromPos = mapChips[(int)frontNode.y_][(int)frontNode.x_].GetCenter();
                    MoveStart(fromPos[0], fromPos[1], 0, false, offset, routeMap);
                }
                AddCommandQueue(waitTime);
            }
        }

        /// <summary>
        /// Releases this human's queue slot, then sets all eight queue fields to -1; calling it
        /// with no queue held just resets them. While a slot is held, it scans humans_[1] on the
        /// same deck for others still waiting (queueBaseNode_ == -1) at the same building or cell.
        /// For each whose first script is command 12 with more than two entries, it sets that
        /// script's third value to the other human's queueIndex_ + 1.
        /// </summary>
        public void ClearQueue()
        {
            if (map_!=null && queueType_ != -1 && queueXi_ != -1 && queueYi_ != -1)
            {
                MapChip[][] mapChips = map_.deck_[deck_].mapchips_;
                if (mapChips[queueYi_][queueXi_] != null)
                {
                    Building buildingA = mapChips[queueYi_][queueXi_].GetBuilding();
                    for (int i = 0; i < map_.humans_[1].Size(); i++)
                    {
                        Human checkingHuman = (Human)map_.humans_[1].ElementAt(i);
                        if (checkingHuman == this || checkingHuman.queueType_ == -1 || checkingHuman.queueBaseNode_ != -1 || checkingHuman.deck_ != deck_) continue;
                        int[] checkingHumanQueue = checkingHuman.GetFirstScript();
                        if (checkingHumanQueue == null || checkingHumanQueue[0] != 12 || checkingHumanQueue.Length == 2) continue;
                        if (mapChips[checkingHuman.queueYi_][checkingHuman.queueXi_] == null) continue;
                        Building buildingB = mapChips[checkingHuman.queueYi_][checkingHuman.queueXi_].GetBuilding();

                        bool fixle = (buildingA != null && buildingA == buildingB) 
                            || (checkingHuman.queueXi_ == queueXi_ && checkingHuman.queueYi_ == queueYi_);
                        if (fixle)
                        {
                            checkingHumanQueue[2] = checkingHuman.queueIndex_ + 1;
                        }
                    }
                }
            }
            queueType_ = -1;
            queueModelId_ = -1;
            queueXi_ = -1;
            queueYi_ = -1;
            queueDirection_ = -1;
            queueIndex_ = -1;
            queueBaseNode_ = -1;
            queueThisNode_ = -1;
        }

        /// <summary>
        /// Drops the script, target and queue and returns to state 0. Then the human heads for
        /// home_ as the new visit target, or, with no home_, calls ReturnExit.
        /// </summary>
        void ReturnQueue(bool timeout)
        {
            bool res = true;
            if (res)
            {
                ClearScript();
                ClearTarget();
                ClearQueue();
                ChangeState(0);
                visit_ = null;
                if (home_ == null)
                {
                    ReturnExit();
                }
                else
                {
                    visit_ = home_;
                    SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, 0);
                }
            }
        }


        /// <summary>
        /// Gives up through ReturnQueue when the target chip is gone or its model changed since
        /// SetQueue. Otherwise it picks a node, stores it as both base and current node, resets
        /// queueIndex_ to 0, and schedules the move, rotation and per-type follow-up commands.
        /// </summary>
        bool ArriveQueue()
        {
            MapChip[][] mapChips = map_.GetDeckMapChips(deck_);
            if (mapChips[queueYi_][queueXi_] == null || queueModelId_ != mapChips[queueYi_][queueXi_].GetModelId())
            {
                ReturnQueue(false);
                return true;
            }
            MapChip mapchip = mapChips[queueYi_][queueXi_];
            Building building = mapchip.GetBuilding();
            data.ChipModel model = apdat_.chipModels_[queueModelId_];

            // The building's anchor chip replaces the queued chip, so node offsets are measured
            // from the building's origin.
            if (building != null)
            {
                mapchip = building.mapchip_;
            }

            // For humans of type_ 1 at models with capacity above 1, it marks nodes already held
            // by others at the same building or cell and takes a random free one. If none is free,
            // queueIndex_ keeps its current value.
            if (type_ == 1 && model.capacity_ > 1)
            {
                bool[] takingNode = new bool[model.capacity_];
                for (int i = 0; i < map_.humans_[1].Size(); i++)
                {
                    Human checkingHuman = (Human)map_.humans_[1].ElementAt(i);
                    if (checkingHuman == this || checkingHuman.queueType_ == -1 || checkingHuman.queueBaseNode_ == -1 || checkingHuman.deck_ != deck_) continue;

                    Building buildingChecking = mapChips[checkingHuman.queueYi_][checkingHuman.queueXi_].GetBuilding();
                    if ((building != null && building == buildingChecking) 
                        || (checkingHuman.queueXi_ == queueXi_ && checkingHuman.queueYi_ == queueYi_))
                    {
                        takingNode[checkingHuman.queueBaseNode_] = true;
                    }
                }
                Vector freeIndexes = new Vector();
                for (int i = 0; i < takingNode.Length; i++)
                {
                    if (!takingNode[i])
                    {
                        freeIndexes.AddElement(new JInteger(i));
                    }
                }
                if (freeIndexes.Size() > 0)
                {
                    int freeIndex = AppData.Random(freeIndexes.Size());
                    queueIndex_ = ((JInteger)freeIndexes.ElementAt(freeIndex)).IntValue();
                }
            }
            // Queue type 7 at model 143 always uses the node stored at nodeTable_[1][0][0].
            if (queueType_ == 7 && model.id_ == 143)
            {
                queueIndex_ = model.nodeTable_[1][0][0];
            }

            queueBaseNode_ = queueIndex_;
            queueThisNode_ = queueIndex_;
            queueIndex_ = 0;
            int nowX = apdat_.GetIsometricX((int)mapchip.xi_, (int)mapchip.yi_);
            int nowY = apdat_.GetIsometricY((int)mapchip.xi_, (int)mapchip.yi_);

            // Node rows hold the x offset at column 2, the y offset at column 3 and the facing at
            // column 4. A facing of -1 skips the rotate command.
            int arriveX = nowX + model.nodes_[queueBaseNode_][2];
            int arriveY = nowY + model.nodes_[queueBaseNode_][3];
            int arriveDir = model.nodes_[queueBaseNode_][4];

            // Queue type 5 replaces the node position and facing with a fixed offset from the
            // chip, and type 6 forces facing 1.
            if (queueType_ == 5)
            {
                arriveX = apdat_.GetIsometricX((int)mapchip.xi_, (int)mapchip.yi_) + SCR_CHECK_IN - 8;
                arriveY = apdat_.GetIsometricY((int)mapchip.xi_, (int)mapchip.yi_) + 11 + 4;
                arriveDir = 2;
            }
            if (queueType_ == 6)
            {
                arriveDir = 1;
            }
            // The x difference is halved before the squared-distance test, and a move is added
            // only at 4 or more. Example: a target 3 px right gives dx=1 and 1<4, so no move; 4 px
            // right gives dx=2 and 4≥4, so the human moves.
            int dx = (arriveX - (int)x_) / 2;
            int dy = arriveY - (int)y_;
            if (dx*dx + dy*dy >= 4)
            {
                AddCommandMoveRoute(arriveX, arriveY, 0,0);
            }
            if (arriveDir != -1)
            {
                AddCommandRotate(arriveDir);
            }
            // For queue type 4, a visit_ building's model replaces the chip model. A model id
            // equal to SCR_PAY_VISIT_SATISFACTION spawns a separate human on map 0 and moves this
            // one to state 17; otherwise it waits, records the node and moves to state 3.
            if (queueType_ == 4)
            {
                if (visit_ != null)
                {
                    model = visit_.model_;
                }

                if (model != null && model.id_ == Human.SCR_PAY_VISIT_SATISFACTION){
                    int[] pos = apdat_.GetCellCenter((int)mapchip.xi_, (int)mapchip.yi_);
                    // The spawned human is set up on its own with FLAG_FLY, deck 14, this human's
                    // inviteInvest_, a position at the cell center and state 15. It then gets its
                    // own ascend, wait and rope commands.
                    Human fukidashi = apdat_.CreateHuman(apdat_.maps_[0], 2, 9);
                    fukidashi.flag_ |= FLAG_FLY;
                    fukidashi.deck_ = 14;
                    fukidashi.inviteInvest_ = inviteInvest_;
                    fukidashi.SetPosition(pos[0], pos[1], 2);
                    fukidashi.ChangeState(15);
                    fukidashi.AddCommandAscendDescent(mapchip.deck_ + 3);
                    fukidashi.AddCommandWait(20, false);
                    fukidashi.AddCommandRope(90, 9);
                    this.dir_ = 3;
                    AddCommandState(17);
                }else{
                    AddCommandWait(2);
                    AddCommandSetVisitNode(queueBaseNode_);
                    AddCommandState(3);
                }
                
            }else if (queueType_ == 0)
            {
				AddCommandWait(4);
                AddCommandState(4);
                AddCommandClearQueue();
            }
            else if (queueType_ == 5)
            {
                AddCommandEmbark();
            }
            else if (queueType_ == 6)
            {
                // Type 6 resets every follower to facing 1 and frame 0 before state 8.
                for (int i = 0; i < followers_.Size(); i++)
                {
                    Human follower = (Human)followers_.ElementAt(i);
                    follower.dir_ = 1; follower.frame_ = 0;
                }
                AddCommandState(8);
            }else if (queueType_ == 7)
            {
                AddCommandSetVisitNode(queueBaseNode_);
                AddCommandState(2);
                ClearQueue();
            }
            // For queue types 4 and 0 the group is split up. Each follower gets its own copy of
            // the queue, a queueIndex_ equal to its position in followers_, no node yet, state 0
            // and an open-ended queue command. Flag bit 64 and follow_ are cleared on each. The
            // list is then emptied and traceRecords_ dropped.
            if (followers_ != null)
            {
                if (queueType_ == 4 || queueType_ == 0)
                {
                    for (int i = 0; i < followers_.Size(); i++)
                    {
                        Human follower = (Human)followers_.ElementAt(i);
                        follower.ClearQueue();
                        follower.ClearScript();
                        follower.ClearTarget();
                        follower.queueDirection_ = queueDirection_;
                        
                        follower.queueType_ = queueType_;
                        follower.queueModelId_ = queueModelId_;
                        follower.queueXi_ = queueXi_;
                        follower.queueYi_ = queueYi_;
                        follower.queueIndex_ = i;
                        follower.queueBaseNode_ = -1;
                        follower.queueThisNode_ = -1;
                        follower.visit_ = visit_;
                        follower.ChangeState(0);
                        follower.AddCommandQueue(-1);
                        follower.flag_ = BitUtil.Off(follower.flag_, 64);
                        follower.follow_ = null;
                    }
                    followers_.RemoveAllElements();
                    traceRecords_ = null;
                }
            }
            return true;
        }

        /// <summary>
        /// Type 2 and character 13 get fixed speeds. Otherwise the base speed of 2.23 is halved
        /// when the first paint entry's column 3 is 17..20, then multiplied by 1.44 when enchant_
        /// is 1. Example: both apply, so 2.23/2*1.44 = 1.6056.
        /// </summary>
        public float GetMoveSpeed() {
            if (type_ == 2) return 4.46f;
            if (characterIndex_ == 13) return 3.2112002f;
            float sp = 2.23f;
            if (paintNum_ > 0 && 17 <= paintInfo_[0][3] && paintInfo_[0][3] <= 20)
            {
                sp /= 2;
            }
            if (enchant_ == 1)
            {
                sp = 1.44f * sp;
            }
            return sp;
        }


        /// <summary>
        /// Uses the non-draw slot, then sets the delay to 0 whether or not the priority check
        /// accepted the new id.
        /// </summary>
        public void SetFukidashi(int id, int time)
        {
            SetFukidashi(id, time, false);
            fukidashiDelay_ = 0;
        }

        /// <summary>
        /// As above, but stores the given delay, again whether or not the new id was accepted.
        /// </summary>
        public void SetFukidashi(int id, int time, int delay)
        {
			SetFukidashi (id, time, false);
			fukidashiDelay_ = delay;
        }
        /// <summary>
        /// Two separate slots, draw and non-draw, each keep an id, a timer and a maximum. An
        /// expired slot (time at or past its maximum) is reset to -1 first, so
        /// CheckFukidashiPriority compares the new id against -1 instead of an expired one.
        /// Accepting an id restarts its timer at 0.
        /// </summary>
        public void SetFukidashi(int id, int time, bool draw)
        {
            if (drawFukidashiTime_ >= drawFukidashiTimeMax_)
            {
                drawFukidashiNo_ = -1;
            }
            if (fukidashiTime_ >= fukidashiTimeMax_)
            {
                fukidashiNo_ = -1;
            }
            if (draw)
            {
                if (apdat_.CheckFukidashiPriority(id, drawFukidashiNo_))
                {
                    drawFukidashiNo_ = id;
                    drawFukidashiTimeMax_ = time;
                    drawFukidashiTime_ = 0;
                }
            }
            else
            {
                if (apdat_.CheckFukidashiPriority(id, fukidashiNo_))
                {
                    fukidashiNo_ = id;
                    fukidashiTimeMax_ = time;
                    fukidashiTime_ = 0;
                    fukidashiDelay_ = 0;
                }
            }
        }
	}
}
