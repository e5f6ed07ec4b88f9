/*
 * Methods of the AppData partial class that advance and expire effect entries, read and write save
 * data through StreamUtil, convert between isometric and top-view coordinates, keep money and
 * high-score slots, and manage queues of humans on the map. The queue methods scan the map's human
 * lists and match each human's queue or target cell against a given cell, or against the building
 * that covers that cell, counting followers as extra slots. GetOrderPosition and
 * GetOrderNodePosition turn a queue index into a screen position. Many methods return a shared
 * member array that the next call overwrites, so callers must copy the values before calling
 * again. Each Serialize method must be paired with the matching Deserialize method, and for humans
 * and stock a count of -1 encodes null.
 */
using game;
using data;
using java.lang;
using java.util;
using java.io;
using bririlin.unity.form;
using form;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.io;

namespace main
{
    public partial class AppData
    {
        /// <summary>
        /// Each entry in effect_ is an int array whose element 0 selects its kind. Kinds 4 to 7 use
        /// element 2 as their frame counter, and all other kinds use element 7. An entry is removed
        /// when its kind's end condition is met.
        /// </summary>
        public void UpdateEffect()
        {
		    // The loop runs backwards so that RemoveElementAt(i) only shifts entries that have
		    // already been visited.
		    for(int i = this.effect_.Size() - 1 ; i >= 0 ; i--) {
		        int []tmp = (int [])this.effect_.ElementAt(i);
		        if(tmp[0] == 4) {
		            tmp[2]++;
		            // The run length of kind 4 comes from the frame count of resCom_.seb[91], so
		            // it ends on the update where the counter reaches that count.
		            if(tmp[2] >= this.resCom_.seb[91].GetMaxFrame()) {
		                this.effect_.RemoveElementAt(i);
		            }
		        }else if(tmp[0] == 5){
		            // Kinds 5, 6 and 7 behave the same way: they are removed once element 2
		            // reaches 20.
		            tmp[2]+=1;
		            if(tmp[2] >= 20) {
		                this.effect_.RemoveElementAt(i);
		            }
		        }else if(tmp[0] == 6){
		            tmp[2]+=1;
		            if(tmp[2] >= 20) {
		                this.effect_.RemoveElementAt(i);
		            }
		        }else if(tmp[0] == 7){
		            tmp[2]+=1;
		            if(tmp[2] >= 20) {
		                this.effect_.RemoveElementAt(i);
		            }
		        }else{
		            // Every remaining kind advances element 7 before its own end test.
		            tmp[7]++;
		            if(tmp[0] == 2) {
			            // Kind 2 moves: elements 9 and 10 are added to the position in elements 5
			            // and 6, and element 10 then grows by 200, so each step moves further. For
			            // example, with element 10 starting at 0, element 6 moves by 0, 200 and
			            // 400 on the first three updates. The entry ends once element 6 passes
			            // element 11 plus 20.
			            tmp[5] += tmp[9];
			            tmp[6] += tmp[10];
			            tmp[10] += 200;
			            if(tmp[6] > tmp[11] + 20) {
			                this.effect_.RemoveElementAt(i);
			            }
		            }else if(tmp[0] == 3) {
		                // Halving the counter shows each frame of resGame_.seb[81] for two
		                // updates. For example, with a maximum frame of 5 the entry is removed
		                // when element 7 reaches 10.
		                if((tmp[7]/2) >= resGame_.seb[81].GetMaxFrame()) {
		                    this.effect_.RemoveElementAt(i);
		                }
		            }else{
			            // If element 7 starts at 0, other kinds are removed on their 21st update,
			            // when the counter first exceeds 20.
			            if(tmp[7] > 20) {
			                this.effect_.RemoveElementAt(i);
			            }
		            }
		        }
		    }
        }

	    /// <summary>
	    /// The format is a count followed by each Human's own serialization. A null list is written
	    /// as -1, so that DeserializeHumans gives back null rather than an empty vector. An empty
	    /// list is written as 0.
	    /// </summary>
	    public void SerializeHumans(OutputStream os, Vector humans)
	    {
		    if(humans == null) {
		        StreamUtil.WriteInt(os, -1);
			    return;
		    }

            StreamUtil.WriteInt(os, humans.Size());
		    for(int i = 0 ; i < humans.Size() ; i++) {
		        Human human = (Human)humans.ElementAt(i);
			    human.Serialize(os);
		    }
	    }
	
	    /// <summary>
	    /// Reads the count written by SerializeHumans, returning null for -1. It first builds every
	    /// Human and then fills each one from the stream in a second pass, in the same order as
	    /// they were written.
	    /// </summary>
	    public Vector DeserializeHumans(InputStream stream)
	    {
		    int c = StreamUtil.ReadInt(stream);
		    if(c == -1) {
			    return null;
		    }
		
		    Vector humans = new Vector();
		    for(int i = 0 ; i < c ; i++) {
		        Human human = new Human(null);
			    humans.AddElement(human);
		    }
		
		    for(int i = 0 ; i < humans.Size() ; i++) {
		        Human human = (Human)humans.ElementAt(i);
			    human.Deserialize(stream);
		    }
		
		    return humans;
	    }

	    /// <summary>
	    /// The format is the script count, then for each int array its length followed by its
	    /// elements. This format has no -1 null marker, so DeserializeScripts always returns a
	    /// vector.
	    /// </summary>
	    public void SerializeScripts(OutputStream os, Vector scripts)
	    {
		    StreamUtil.WriteInt(os, scripts.Size());
		    for(int i = 0 ; i < scripts.Size() ; i++) {
		        int []script = (int [])scripts.ElementAt(i);
			    StreamUtil.WriteInt(os, script.Length);
			    for(int j = 0 ; j < script.Length ; j++) {
				    StreamUtil.WriteInt(os, script[j]);
			    }
		    }
	    }
	
	    /// <summary>
	    /// Mirrors SerializeScripts: each array is sized from its length prefix and then filled
	    /// element by element.
	    /// </summary>
	    public Vector DeserializeScripts(InputStream stream)
	    {
		    Vector scripts = new Vector();
		    int n = StreamUtil.ReadInt(stream);
		    for(int i = 0 ; i < n ; i++) {
			    int []tmp = new int[StreamUtil.ReadInt(stream)];
			    for(int j = 0 ; j < tmp.Length ; j++) {
				    tmp[j] = StreamUtil.ReadInt(stream);
			    }
			    scripts.AddElement(tmp);
		    }
		
		    return scripts;
	    }

        /// <summary>
        /// Writes stock sparsely: -1 for null, otherwise the number of positive entries, then one
        /// byte for the index and one short for the value of each. Zero and negative counts are not
        /// written. For example, {0,3,0,7} is written as 2, (1,3), (3,7). Indexes round-trip up to
        /// 255 and values up to the short range.
        /// </summary>
        public void SerializeStock(OutputStream os, int []stock) {
    	    if(stock==null){
    		    StreamUtil.WriteInt(os, -1);
    		    return;
    	    }
            // This first pass counts the positive entries so that the count can precede them in
            // the stream.
            int n = 0;
	        for(int i = 0 ; i < stock.Length ; i++) {
		        if(stock[i] > 0) {
			        n++;
		        }
	        }
	        StreamUtil.WriteInt(os, n);
	        for(int i = 0 ; i < stock.Length ; i++) {
		        if(stock[i] > 0) {
			        StreamUtil.WriteByte(os, (sbyte)i);
			        StreamUtil.WriteShort(os, (short)stock[i]);
		        }
	        }		
        }

	    /// <summary>
	    /// The array is sized to itemData_.Length regardless of what was written. Indexes absent
	    /// from the stream stay 0, and -1 gives null.
	    /// </summary>
	    public int []DeserializeStock(InputStream stream)
        {
        	int size = StreamUtil.ReadInt(stream);
        	if(size == -1){
        		return null;
        	}
        	int []stock = new int[this.itemData_.Length];
            for(int i = 0 ; i < size ; i++) {
                // The index was written as a signed byte, and masking with 0xFF restores 128 to
                // 255. For example, index 200 is stored as (sbyte)-56, and -56 & 0xFF gives 200.
                int index = StreamUtil.ReadByte(stream) & 0xFF;
                stock[index] = StreamUtil.ReadShort(stream);
            }
            return stock;
        }

        /// <summary>
        /// month is zero-based. After adding one, 3 to 5 map to 0, 6 to 8 to 1 and 9 to 11 to 2,
        /// and 12, 1 and 2 fall through to 3. For example, month 11 becomes 12 and yields 3.
        /// </summary>
        public int GetSeason(int month)
        {
            month += 1;
            if(3 <= month && month <= 5) {
                return 0;
            }
            if(6 <= month && month <= 8) {
                return 1;
            }
            if(9 <= month && month <= 11) {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// Every element must be a JInteger, because each one is cast before being unboxed.
        /// </summary>
        public int []IntegerVectorToIntAry(Vector ary)
        {
            int []ret = new int[ary.Size()];
            for(int i = 0 ; i < ret.Length ; i++) {
                ret[i] = ((JInteger)ary.ElementAt(i)).IntValue();
            }
            return ret;
        }

	    /// <summary>
	    /// If the requested sound is already in state 2, it is left as it is rather than restarted.
	    /// Otherwise every BGM track in state 2 is stopped first, so only the new track plays.
	    /// </summary>
	    public void PlayBgm(int bgm)
        {
		    if(this.resSound_.sound[bgm].GetState() == 2) {
			    return;
		    }
		
		    for(int i = 0 ; i < BGM.Length ; i++) {
			    if(this.resSound_.sound[BGM[i]].GetState() == 2) {
				    this.resSound_.sound[BGM[i]].Stop();
			    }
		    }

            SoundPlayer sp = SoundPlayer.GetInstance();
            sp.Play(this.resSound_.sound[bgm]);
	    }
	
	    public void PlaySe(int se)
        {
            SoundPlayer sp = SoundPlayer.GetInstance();
            sp.Play(this.resSound_.sound[se]);
	    }
	
	    /// <summary>
	    /// The sound is registered with Main.SetJingle with the value 20 before it is started
	    /// through the same path as a sound effect.
	    /// </summary>
	    public void PlayJingle(int jingle)
        {
		    Main.SetJingle(this.resSound_.sound[jingle], 20);
		    this.PlaySe(jingle);
	    }

        /// <summary>
        /// Returns the text from Http when it reports one, and otherwise a fixed default message.
        /// </summary>
        public string GetHttpErrorText()
        {
		    string text = "通信を許可し電波状況\nを確認して下さい";
		    if(Http.GetErrorText() != null) {
			    text = Http.GetErrorText();
		    }
		    return text;
	    }

        /// <summary>
        /// These overloads map grid cell (xi, yi) to screen coordinates. The two-argument forms use
        /// 22 for x and 11 for y, giving x = 22*(xi-yi) and y = 11*(xi+yi). For example, (3,1) maps
        /// to (44,44). The three-argument forms take the step size instead.
        /// </summary>
        public int GetIsometricX(int xi, int yi) {
    	    return xi * 22 - yi * 22;
        }
        public int GetIsometricY(int xi, int yi, int stepY) {
    	    return yi * stepY + xi * stepY;
        }
        public int GetIsometricX(int xi, int yi, int stepX) {
    	    return xi * stepX - yi * stepX;
        }
	    public int GetIsometricY(int xi, int yi) {
	        return yi * 11 + xi * 11;
        }

	    /// <summary>
	    /// Returns getIsometricView_tmp, which the next call overwrites.
	    /// </summary>
	    public int[] GetIsometric(int xi, int yi) {
		    getIsometricView_tmp[0] = GetIsometricX(xi, yi);
		    getIsometricView_tmp[1] = GetIsometricY(xi, yi);
		    return this.getIsometricView_tmp;
	    }

	    /// <summary>
	    /// Adds half a cell (22, 11) to reach the centre of the diamond. The ofsx and ofsy values
	    /// then shift the point along the isometric axes: x by 2*(ofsx-ofsy) and y by (ofsx+ofsy).
	    /// For example, cell (1,0) with no offset gives (44,22). The result is held in the shared
	    /// getCellCenter_tmp.
	    /// </summary>
	    public int []GetCellCenter(int xi, int yi, int ofsx, int ofsy) {
		    getCellCenter_tmp[0] = GetIsometricX(xi, yi) + 22 + (ofsx - ofsy) * 1 * 2;
		    getCellCenter_tmp[1] = GetIsometricY(xi, yi) + 11 + (ofsx + ofsy) * 1 * 1;
		    return getCellCenter_tmp;
	    }

	    public int []GetCellCenter(int xi, int yi) {
		    return GetCellCenter(xi, yi, 0, 0);
	    }

	    /// <summary>
	    /// Converts isometric pixels to top view: X = isoX + 2*isoY, and Y = isoY - isoX/2, where
	    /// the integer division truncates toward zero. For example, iso (44,22) maps to top (88,0).
	    /// </summary>
	    public int TransormTopViewX(int isoX, int isoY) {
		    return isoX + isoY * 2;
	    }

	    public int TransormTopViewY(int isoX, int isoY) {
		    return isoY - isoX / 2;
	    }
	
	    public int[] TransormTopView(int isoX, int isoY) {
		    transormTopView_tmp[0] = this.TransormTopViewX(isoX, isoY);
		    transormTopView_tmp[1] = this.TransormTopViewY(isoX, isoY);
		    return transormTopView_tmp;
	    }
	
	    /// <summary>
	    /// This is the reverse of TransormTopView: isoX = topX/2 - topY and isoY = (topY +
	    /// topX/2)/2. For example, top (88,0) returns to (44,22). Odd values can lose a unit
	    /// through truncation: iso (1,0) maps to top (1,0), which maps back to (0,0).
	    /// </summary>
	    public int TransormIsometricViewX(int topX, int topY) {
		    return topX / 2 - topY;
	    }

	    public int TransormIsometricViewY(int topX, int topY) {
		    return (topY + topX / 2) / 2;
	    }
	
	    public int []TransormIsometricView(int topX, int topY) {
		    transormIsometricView_tmp[0] = this.TransormIsometricViewX(topX, topY);
		    transormIsometricView_tmp[1] = this.TransormIsometricViewY(topX, topY);
		    return transormIsometricView_tmp;
	    }
	
	    /// <summary>
	    /// hi fills the upper 32 bits. lo is masked so that a negative lo does not sign-extend over
	    /// hi. For example, hi=1 and lo=-1 give 0x1FFFFFFFF.
	    /// </summary>
	    public long IntsToLong(int hi, int lo) {
		    return ((long)hi << 32) | (lo & 0xFFFFFFFFL);
	    }
	
	    /// <summary>
	    /// The four score getters and setters share sysSave_.lngs slots 0 to 3, in the order high
	    /// score, net high score, money high score and money net high score.
	    /// </summary>
	    public long GetHighScore() {
		    return this.sysSave_.lngs[0];
	    }
        public void SetHighScore(long score) {
            this.sysSave_.lngs[0] = score;
        }
        public long GetNetHighScore() {
    	    return this.sysSave_.lngs[1];
        }
        public void SetNetHighScore(long score) {
            this.sysSave_.lngs[1] = score;
        }
        public long GetMoneyHighScore() {
    	    return this.sysSave_.lngs[2];
        }
        public void SetMoneyHighScore(long score) {
            this.sysSave_.lngs[2] = score;
        }
        public long GettMoneyNetHighScore() {
        	return this.sysSave_.lngs[3];
        }
        public void SettMoneyNetHighScore(long score) {
            this.sysSave_.lngs[3] = score;
        }
    
        /// <summary>
        /// Converts both points to top view, where the axes are perpendicular, and returns one
        /// corner of the rectangle they span, converted back to isometric. When side is true the
        /// corner is (top X of point 2, top Y of point 1). Otherwise it is (top X of point 1, top Y
        /// of point 2). The result is held in the shared crossPointTmp_.
        /// </summary>
        public int []GetCrossPoint(int x1, int y1, int x2, int y2, bool side) {
    	    int x = this.TransormTopViewX(x1, y1);
    	    int y = this.TransormTopViewY(x1, y1);
    	    int v = this.TransormTopViewX(x2, y2);
    	    int w = this.TransormTopViewY(x2, y2);
    
            if(side) {
    		    crossPointTmp_[0] = this.TransormIsometricViewX(v, y);
    		    crossPointTmp_[1] = this.TransormIsometricViewY(v, y);
            }else{
    		    crossPointTmp_[0] = this.TransormIsometricViewX(x, w);
    		    crossPointTmp_[1] = this.TransormIsometricViewY(x, w);
            }
            return crossPointTmp_;
        }
    
        /// <summary>
        /// Returns both corners at once: index 0 is the corner used when side is true, and index 1
        /// is the other. They are held in the shared crossPoint2Tmp_.
        /// </summary>
        public int [][]GetCrossPoint(int x1, int y1, int x2, int y2) {
    	    int x = this.TransormTopViewX(x1, y1);
    	    int y = this.TransormTopViewY(x1, y1);
    	    int v = this.TransormTopViewX(x2, y2);
    	    int w = this.TransormTopViewY(x2, y2);
    	
    	    this.crossPoint2Tmp_[0][0] = this.TransormIsometricViewX(v, y);
    	    this.crossPoint2Tmp_[0][1] = this.TransormIsometricViewY(v, y);
    	
    	    this.crossPoint2Tmp_[1][0] = this.TransormIsometricViewX(x, w);
    	    this.crossPoint2Tmp_[1][1] = this.TransormIsometricViewY(x, w);
    	
            return this.crossPoint2Tmp_;
        }
    
	    /// <summary>
	    /// Converts the day count to seconds and adds time. The result fits in an int only while
	    /// the total stays below int.MaxValue, which is about 24855 days.
	    /// </summary>
	    public int DateToTime(int year, int month, int day, int time) {
		    return this.DateToDays(year, month, day) * 24 * 60 * 60 + time;
	    }
    
	    /// <summary>
	    /// The calendar has 336-day years and 28-day months, and the third argument is multiplied
	    /// by 7. For example, (1, 2, 3) gives 336 + 56 + 21 = 413.
	    /// </summary>
	    public int DateToDays(int year, int month,  int week) {
		    return year * 336 + month * 28 + week * 7;
	    }
    
        /// <summary>
        /// Adds to the balance in save_.lngs[0] and returns the new balance. While save_.ints[13]
        /// is 0, a balance above the money high score copies save_.strs[0] into sysSave_.strs[1]
        /// and records the new high score.
        /// </summary>
        public long AddMoney(int add) {
            this.save_.lngs[0] = Clamp(this.save_.lngs[0] + add, long.MinValue, long.MaxValue);
            if(this.save_.ints[13] == 0 && this.save_.lngs[0] > this.GetMoneyHighScore()) {
        	    this.sysSave_.strs[1] = this.save_.strs[0];
        	    this.SetMoneyHighScore(this.save_.lngs[0]);
            }
            return this.save_.lngs[0];
        }
    
        /// <summary>
        /// Does not touch the high score. Because the lower clamp is long.MinValue, the balance can
        /// go negative.
        /// </summary>
        public long SubMoney(int sub) {
            this.save_.lngs[0] = Clamp(this.save_.lngs[0] - sub, long.MinValue, long.MaxValue);
            return this.save_.lngs[0];
        }

        /// <summary>
        /// Rotates by dir quarter turns: 1 gives (-y,x), 2 gives (-x,-y), and any other value
        /// besides 0 gives (y,-x). For example, (2,1) with dir 1 becomes (-1,2). The result is held
        /// in the shared rotatePoint_tmp.
        /// </summary>
        public int[] RotatePoint(int x, int y, int dir) {
            if(dir == 0) {
                this.rotatePoint_tmp[0] =  x;
                this.rotatePoint_tmp[1] =  y;
                
            }else if(dir == 1) {
                this.rotatePoint_tmp[0] = -y;
                this.rotatePoint_tmp[1] =  x;
                
            }else if(dir == 2) {
                this.rotatePoint_tmp[0] = -x;
                this.rotatePoint_tmp[1] = -y;
                
            }else {
                this.rotatePoint_tmp[0] =  y;
                this.rotatePoint_tmp[1] = -x;                	
            }
            return this.rotatePoint_tmp;
        }
    
        /// <summary>
        /// Pops every form with id 4 that reports IsMenu, walking from the top index down so that
        /// each Pop only shifts forms already checked. Always returns true.
        /// </summary>
        public bool RemoveAllMenuForms() {
            FormManager fm = FormManager.GetInstance();
            int forms = fm.GetFormsNum();
            for(int i = forms - 1 ; i >= 0 ; i--) {
                FormBase ff = fm.GetForm(i);
                if(ff.GetId() != 4) {
    	            continue;
                }
                SubForm sf = (SubForm)ff;
                if(sf.IsMenu()) {
    	            fm.Pop(sf);
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the cheapest neighbouring route node of cell (x,y), by edge cost plus node cost,
        /// among nodes whose flag_ has bit 1 set. A routeType of -1 tries type 0 first and falls
        /// back to type 1 only if type 0 finds nothing. Returns null when the cell is empty or no
        /// neighbour qualifies.
        /// </summary>
        public Map.RouteNode GetNearNeighborNode(Map map, Map.RouteNode [][]nodeMap, int deck, int x, int y, int routeType) {
	        int routeTypeLength = 1;
        	// getNearNeighborNode_list is member scratch space that holds the route types to try,
        	// in order.
        	this.getNearNeighborNode_list[0] = routeType;

	        if(routeType == -1) {
		        routeTypeLength = 2;
		        this.getNearNeighborNode_list[0] = 0;
		        this.getNearNeighborNode_list[1] = 1;
	        }
	
	        for(int k = 0 ; k < routeTypeLength ; k++) {
		        int cost = int.MaxValue;
		        Map.RouteNode neighbor = null;
		
		        int type = this.getNearNeighborNode_list[k];
		
		        MapChip tmp1 = map.deck_[deck].mapchips_[y][x];
		        if(tmp1 == null) {
		            continue;
		        }
		
		        for(int i = 0 ; i < tmp1.neighborRouteCost_[type].Length ; i++) {
		
		            // A negative cost means that direction has no route of this type.
		            if(tmp1.neighborRouteCost_[type][i] < 0) {
			            continue;
		            }
		
		            int xx = x + DIRECT1[i][0];
		            int yy = y + DIRECT1[i][1];
		
		            Map.RouteNode node = nodeMap[yy][xx];
		            if((node.flag_ & 1) == 0) {
        			    continue;
        		    }

		            // The sum is clamped instead of overflowing. For example, an edge cost of 5
		            // plus a node cost of int.MaxValue gives int.MaxValue, which is never below
		            // the initial cost, so that node is never chosen. Because the test is strict,
		            // the first direction wins a tie.
		            int nc = (int)ClampMax((long)tmp1.neighborRouteCost_[type][i] + (int)node.cost_, int.MaxValue);
		            if(nc < cost) {
			            cost = nc;
			            neighbor = node;
		            }
		        }
		        if(neighbor != null) {
		            return neighbor;
		        }
	        }
	        return null;
        }
    
        /// <summary>
        /// Resolves the cell to its parent chip, whose xi_ and yi_ are taken as the bottom-right
        /// corner of the model's footprint. It then scans every chip in that footprint and returns
        /// the one with the cheapest outgoing route, by edge cost plus node cost. For example, a
        /// 2x2 model whose parent is at (5,5) scans cells 4 to 5 on both axes.
        /// </summary>
        public MapChip GetLowestMapChip(Map map, Map.RouteNode [][]nodeMap, int deck, int xi, int yi) {
	        MapChip mapChip = map.deck_[deck].mapchips_[yi][xi];
	        if(mapChip == null) {
		        return null;
	        }
	        mapChip = mapChip.GetParent();
	        xi = mapChip.xi_;
	        yi = mapChip.yi_;
	        int sizeW = 1;
	        int sizeH = 1;

	        if(mapChip != null) {
		        data.ChipModel model = mapChip.GetModel();
		        sizeW = model.sizeWidth_;
		        sizeH = model.sizeHeight_;
	        }

	        int baseXi = xi - (sizeW - 1);
	        int baseYi = yi - (sizeH - 1);
		
	        // Route type 1 is only considered when no chip has a usable type-0 route.
	        foreach (int type in new[]{0, 1}) {
		        int minCost = int.MaxValue;
		        MapChip nearNeighborChip = null;
		
		        for(int y = 0 ; y < sizeH ; y++) {
			        for(int x = 0 ; x < sizeW ; x++) {

				        mapChip = map.deck_[deck].mapchips_[baseYi + y][baseXi + x];
				        if(mapChip == null) {
				            continue;
				        }
				
				        for(int i = 0 ; i < mapChip.neighborRouteCost_[type].Length ; i++) {
				            if(mapChip.neighborRouteCost_[type][i] < 0) {
				                continue;
				            }
					
				            int tmpXi = mapChip.xi_ + DIRECT1[i][0];
				            int tmpYi = mapChip.yi_ + DIRECT1[i][1];
				            Map.RouteNode node = nodeMap[tmpYi][tmpXi];
				            if((node.flag_ & 1) == 0) {
        					    continue;
        				    }

				            // The cost is clamped as in GetNearNeighborNode, so nodes that already
				            // cost int.MaxValue are never picked.
				            int cost = (int)ClampMax((long)mapChip.neighborRouteCost_[type][i] + (int)node.cost_, int.MaxValue);
				            if(cost < minCost) {
				                minCost = cost;
				                nearNeighborChip = mapChip;
				            }
				        }
				    }
			    }
		        if(nearNeighborChip != null) {
			        return nearNeighborChip;
		        }
	        }
	        return null;
        }

	    /// <summary>
	    /// Splits on commas and parses each part. For example, "1,2,3" becomes {1,2,3}.
	    /// </summary>
	    public static int[] GetIntArray(string src)
        {
		    string []srcs = StringUtil.Split(src, ",");
		    int []ret = new int[srcs.Length];
		    for(int i = 0 ; i < ret.Length ; i++) {
			    ret[i] = JInteger.ParseInt(srcs[i]);
		    }
		    return ret;
	    }
	
	    /// <summary>
	    /// Rows are separated by "&amp;" and parsed by GetIntArray. For example, "1,2&amp;3"
	    /// becomes {{1,2},{3}}.
	    /// </summary>
	    public static int [][]GetInt2Array(string src)
        {
		    string []srcs = StringUtil.Split(src, "&");
		    int [][]ret = new int[srcs.Length][];
		    for(int i = 0 ; i < ret.Length ; i++) {
			    ret[i] = GetIntArray(srcs[i]);
		    }
		    return ret;
	    }
	
	    /// <summary>
	    /// Planes are separated by "@", and each plane is parsed by GetInt2Array.
	    /// </summary>
	    public static int[][][] GetInt3Array(string src)
        {
		    string []srcs = StringUtil.Split(src, "@");
		    int [][][]ret = new int[srcs.Length][][];
		    for(int i = 0 ; i < ret.Length ; i++) {
			    ret[i] = GetInt2Array(srcs[i]);
		    }
		    return ret;
	    }
	
	    public int GetQueueNum(Map map, int deck, int xi, int yi, int type)
        {
		    return GetQueueNum(map, deck, xi, yi, type, null);
	    }

	    /// <summary>
	    /// Counts the queue slots at cell (xi,yi), or at any cell of the building covering it. Each
	    /// queued human on the same deck, other than exclude, adds 1 plus its follower count. For
	    /// example, a leader with two followers adds 3. A type of -1 scans allHumans_, and any
	    /// other value scans humans_[type].
	    /// </summary>
	    public int GetQueueNum(Map map, int deck, int xi, int yi, int type, Human exclude)
        {
		    MapChip [][]mapChips = map.GetDeckMapChips(deck);
		    Building chkBuild = null;
		    // An empty cell is allowed here. chkBuild then stays null, so only queues at exactly
		    // this cell are counted.
		    if(mapChips[yi][xi] != null) {
			    chkBuild = mapChips[yi][xi].GetBuilding();
		    }
		    Vector humans = map.allHumans_;
		    if(type != -1) {
			    humans = map.humans_[type];
		    }
		    int ret = 0;
		    if(humans != null) {
			    for(int i = 0 ; i < humans.Size() ; i++) {
			        Human human = (Human)humans.ElementAt(i);
				    if(human.queueXi_ == -1) {
					    continue;
				    }
				    if(human == exclude) {
					    continue;
				    }
				    if(human.deck_ != deck) {
					    continue;
				    }
				    int q = 1;
				    if(human.followers_ != null) {
				        q += human.followers_.Size();
				    }
				    Building build = null;
				    if(mapChips[human.queueYi_][human.queueXi_] != null) {
					    build = mapChips[human.queueYi_][human.queueXi_].GetBuilding();
				    }
				    if(chkBuild != null && chkBuild == build) {
					    ret += q;
				    }else if(xi == human.queueXi_ && yi == human.queueYi_) {
				        ret += q;
				    }
			    }
		    }
		
		    return ret;
	    }

	    public int GetTargetNum(Map map, int deck, int xi, int yi, int type)
        {
		    return GetTargetNum(map, deck, xi, yi, type, null);
	    }

	    /// <summary>
	    /// Counts people heading to this cell or building, with followers included. It uses the
	    /// queue position of those who have no target.
	    /// </summary>
	    public int GetTargetNum(Map map, int deck, int xi, int yi, int type, Human exclude)
        {
		    MapChip [][]mapChips = map.GetDeckMapChips(deck);
		    Building chkBuild = mapChips[yi][xi].GetBuilding();
		    int ret = 0;
		    Vector humans = map.allHumans_;
		    if(type != -1) {
			    humans = map.humans_[type];
		    }
		    for(int i = 0 ; i < humans.Size() ; i++) {
		        Human human = (Human)humans.ElementAt(i);
		        if(human == exclude) {
		            continue;
		        }
			    int q = 1;
			    if(human.followers_ != null) {
				    q += human.followers_.Size();
			    }
			    // Target type 0 matches the building or the exact cell, while type 1 matches only
			    // the exact cell. Other target types add nothing.
			    if(human.targetType_ != -1) {
				    if(human.deck_ != deck) {
					    continue;
				    }
				    MapChip tmp = mapChips[human.targetY_][human.targetX_];
				    Building build = tmp.GetBuilding();
				    if(human.targetType_ == 0){
					    if(chkBuild != null && chkBuild == build) {
						    ret += q;
					    }else if(xi == human.targetX_ && yi == human.targetY_){
						    ret += q;
					    }
				    }else if(human.targetType_ == 1){
					    if(xi == human.targetX_ && yi == human.targetY_){
						    ret += q;
					    }
				    }
			    }else{
				    // Without a target, a human counts by its queue cell. A queueType_ of -1
				    // excludes it.
				    if(human.queueType_ == -1 || human.deck_ != deck) {
				        continue;
				    }
				    Building build = mapChips[human.queueYi_][human.queueXi_].GetBuilding();
				    if(chkBuild != null && chkBuild == build) {
					    ret += q;
				    }else if(xi == human.queueXi_ && yi == human.queueYi_){
				        ret += q;
				    }
			    }
		    }
		
		    return ret;
	    }
	
	    public int GetLastQueueIndex(Map map, int deck, int xi, int yi, int type)
        {
		    return GetLastQueueIndex(map, deck, xi, yi, type, null);
	    }
	
	    /// <summary>
	    /// Returns the highest queueIndex_ among humans queued directly at the cell or its
	    /// building, or -1 if there are none. Humans with queueBaseNode_ set are on building-node
	    /// queues and are skipped. Followers are not added here. For example, indexes 0, 1 and 3
	    /// give 3.
	    /// </summary>
	    public int GetLastQueueIndex(Map map, int deck, int xi, int yi, int type, Human exclude)
        {
		    MapChip [][]mapChips = map.GetDeckMapChips(deck);
		    Building chkBuild = mapChips[yi][xi].GetBuilding();
		    Vector humans = map.allHumans_;
		    if(type != -1) {
			    humans = map.humans_[type];
		    }

		    int ret = -1;
		    for(int i = 0 ; i < humans.Size() ; i++) {
		        Human human = (Human)humans.ElementAt(i);
    		    if(human.queueXi_ == -1) {
				    continue;
			    }
			    if(human.queueBaseNode_ != -1) {
				    continue;
			    }
			    if(human.deck_ != deck) {
				    continue;
			    }
			    if(human == exclude) {
			        continue;
			    }
			    Building build = mapChips[human.queueYi_][human.queueXi_].GetBuilding();
			    if(chkBuild != null && chkBuild == build) {
				    if(ret < human.queueIndex_) {
					    ret = human.queueIndex_;
				    }
			    }else if(xi == human.queueXi_ && yi == human.queueYi_){
				    if(ret < human.queueIndex_) {
					    ret = human.queueIndex_;
				    }
			    }
		    }
		
		    return ret;
	    }
	
	    /// <summary>
	    /// Among humans visiting this building at the given node on the building's deck, returns
	    /// the highest queueIndex_ plus follower count, or -1. For example, index 2 with one
	    /// follower gives 3, so the followers take the slots after their leader.
	    /// </summary>
	    public int GetLastQueueIndexNode(Building building, int node, Human exclude)
	    {
            Vector humans = building.map_.allHumans_;
            int ret = -1;
            for(int i = 0 ; i < humans.Size() ; i++) {
                Human human = (Human)humans.ElementAt(i);
                if(human.visit_ != building) {
			        continue;
		        }
		        if(human.queueThisNode_ != node) {
			        continue;
		        }
		        if(human.deck_ != building.mapchip_.deck_) {
			        continue;
		        }
		        if(human == exclude) {
		            continue;
		        }
		        int index = human.queueIndex_;
		        if(human.followers_ != null) {
			        index += human.followers_.Size();
		        }
		        if(ret < index) {
			        ret = index;
		        }
            }
		    return ret;
	    }
	
	    /// <summary>
	    /// Returns the first human, in list order, with the given queueIndex_ in a direct queue at
	    /// the cell or its building, or null if none matches.
	    /// </summary>
	    public Human GetQueueHuman(Map map, int deck, int xi, int yi, int type, int index)
	    {
		    MapChip [][]mapChips = map.GetDeckMapChips(deck);
		    Building chkBuild = mapChips[yi][xi].GetBuilding();
		    Vector humans = map.allHumans_;
		    if(type != -1) {
			    humans = map.humans_[type];
		    }
		    for(int i = 0 ; i < humans.Size() ; i++) {
		        Human human = (Human)humans.ElementAt(i);
		        if(human.queueXi_ == -1) {
				    continue;
			    }
			    if(human.queueBaseNode_ != -1) {
				    continue;
			    }
			    if(human.deck_ != deck) {
				    continue;
			    }
			    Building build = mapChips[human.queueYi_][human.queueXi_].GetBuilding();
			    if(chkBuild != null && chkBuild == build) {
				    if(human.queueIndex_ == index) {
					    return human;
				    }
			    }else if(xi == human.queueXi_ && yi == human.queueYi_){
				    if(human.queueIndex_ == index) {
				        return human;
				    }
			    }
		    }

            return null;
	    }
	
	    /// <summary>
	    /// Returns the head (queueIndex_ 0) of the node queue at this building and node, or null.
	    /// Only humans with queueBaseNode_ set are considered.
	    /// </summary>
	    public Human GetNodeHuman(Building building, int node)
        {
            Vector humans = building.map_.allHumans_;
            for(int i = 0 ; i < humans.Size() ; i++) {
                Human human = (Human)humans.ElementAt(i);
			    if(human.queueXi_ == -1) {
				    continue;
			    }
			    if(human.queueBaseNode_ == -1) {
				    continue;
			    }
			    if(human.deck_ != building.mapchip_.deck_) {
				    continue;
			    }
                if(human.visit_ == building) {
                    if(human.queueThisNode_ == node) {
                        if(human.queueIndex_ == 0) {
                            return human;
                        }
                    }
                }
            }
		    return null;
	    }
	
	    /// <summary>
	    /// Returns {x, y, facing} in the shared getOrderPosition_tmp. An empty cell returns the
	    /// array unchanged from the previous call.
	    /// </summary>
	    public int[] GetOrderPosition(Map map, int deck, int xi, int yi, int dir, int index, Human human) {

		    MapChip [][]mapChips = map.GetDeckMapChips(deck);

		    MapChip mapChip = mapChips[yi][xi];
		    if(mapChip == null){
			    return this.getOrderPosition_tmp;
		    }

		    // Queue type 5 lays slots out in rows of four around the cell centre, and odd rows run
		    // in reverse so the line snakes. With index+1 split into div (row) and mod (column), x
		    // = centre-6+14*(mod+div) and y = centre+3+7*(mod-div). For example, index 4 becomes
		    // 5, giving div 1 and mod 2, and the result is (centre.x+36, centre.y+10).
		    if(human.queueType_ == 5) {
			    index += 1;
			    int[] center = mapChips[yi][xi].GetCenter();
			    int div = index / 4;
			    int mod = index % 4;
			    if((div % 2) == 1) {
				    mod = 3 - (index % 4);
			    }
			    this.getOrderPosition_tmp[0] = center[0] -  6 + mod * 7 * 2 + div * 7 * 2;
			    this.getOrderPosition_tmp[1] = center[1] +  3 + mod * 7 - div * 7;
			    this.getOrderPosition_tmp[2] = -1;
			    // Element 2 stays -1 for the first slot. In even rows it is 3, or 2 at a row's
			    // first column. In odd rows it is 1, or 2 at column 3.
			    if(index > 0) {
				    if((div % 2) == 0) {
					    this.getOrderPosition_tmp[2] = 3;
					    if(mod == 0) {
						    this.getOrderPosition_tmp[2] = 2;
					    }
				    }else{
					    this.getOrderPosition_tmp[2] = 1;
					    if(mod == 3) {
						    this.getOrderPosition_tmp[2] = 2;
					    }
				    }
			    }
			    return this.getOrderPosition_tmp;
		    }
		
		    // A non-head index is rebuilt from the other humans in humans_[1] queued directly at
		    // this cell on this deck. It adds the slots (1 plus followers) of those facing dir
		    // that are ahead, plus the head at index 0. This closes gaps left by humans who have
		    // left the queue.
		    if(index > 0) {
			    int last = int.MaxValue;
			    int lastDir = 0;

			    int humanIndex = 0;
			    for(int i = 0 ; i < map.humans_[1].Size() ; i++) {
			        Human tmpHuman = (Human)map.humans_[1].ElementAt(i);
			        if(tmpHuman == human) {
				        continue;
			        }
			        if(tmpHuman.queueXi_ == -1 || tmpHuman.queueXi_ != xi || tmpHuman.queueYi_ != yi || tmpHuman.queueIndex_ == -1 || tmpHuman.queueBaseNode_ != -1) {
				        continue;
			        }
			        if(tmpHuman.deck_ != deck) {
				        continue;
			        }
				    if(tmpHuman.queueIndex_ < last) {
					    last = tmpHuman.queueIndex_;
					    lastDir = tmpHuman.queueDirection_;
				    }
				    int q = 1;
				    if(tmpHuman.followers_ != null) {
				        q += tmpHuman.followers_.Size();
				    }
				    if((tmpHuman.queueDirection_ == dir && tmpHuman.queueIndex_ < index) || tmpHuman.queueIndex_ == 0) {
					    humanIndex += q;
				    }
			    }
			    // If nobody was counted ahead, the human still takes slot 1 rather than the head's
			    // slot.
			    if(humanIndex == 0 && last <= 1 && lastDir != dir) {
				    humanIndex = 1;
			    }
			    if(humanIndex == 0 && index != 0) {
				    humanIndex = 1;
			    }
			    index = humanIndex;
			
		    }
		
		    // The +1 skips entry 0 of the offset table, so the head uses entry 1. Indexes past the
		    // end of the table are clamped to its last entry, so that entry is shared by all later
		    // slots.
		    index += 1;
		
		    data.ChipModel model = mapChip.GetModel();
		    int type = 0;
		    if(model != null) {
			    type = model.queueType_;
		    }
		
		    // The model's queueType_ selects the offset table, and a chip without a model uses
		    // table 0.
		    int [][]tmp = QUEUE_OFFSET[type];
		
		    // Positions are measured from the centre of the neighbouring cell in direction dir,
		    // taken from DIRECT1.
		    int[] cell = mapChips[yi + DIRECT1[dir][1]][xi + DIRECT1[dir][0]].GetCenter();
		
		    int[] point = tmp[AppData.ClampMax(index, tmp.Length - 1)];
		    int offsetX, offsetY;
		    // The table offset is rotated by dir quarter turns with the same mapping as
		    // RotatePoint.
		    if(dir == 0) {
			    offsetX =  point[0];
			    offsetY =  point[1];
		    }else if(dir == 1) {
			    offsetX = -point[1];
			    offsetY =  point[0];
		    }else if(dir == 2) {
			    offsetX = -point[0];
			    offsetY = -point[1];
		    }else {
			    offsetX =  point[1];
			    offsetY = -point[0];
		    }
		
		    // Grid offsets are converted to pixels as x = 4*(ox-oy) and y = 2*(ox+oy). For
		    // example, offset (1,0) with dir 0 moves the point by (+4,+2).
		    int  x = cell[0] + offsetX * 2 * 2 - offsetY * 2 * 2;
		    int  y = cell[1] + offsetX * 2 * 1 + offsetY * 2 * 1;

		    this.getOrderPosition_tmp[0] = x;
		    this.getOrderPosition_tmp[1] = y;
		    this.getOrderPosition_tmp[2] = -1;
		
		    return this.getOrderPosition_tmp;
	    }
	
	    /// <summary>
	    /// Returns {x, y, 0} in the shared getOrderNodePosition for a slot in a building node's
	    /// queue. A non-head index is rebuilt from the slots of others in humans_[1] at the same
	    /// node and building who are ahead or at the head. Slots step outward from the node
	    /// position along the node's direction, nodes_[node][9].
	    /// </summary>
	    public int []GetOrderNodePosition(Building building, int node, int index, Human human)
	    {
            Vector humans = building.map_.humans_[1];

            if(index > 0) {
                int last = int.MaxValue;
                int humanIndex = 0;
                for(int i = 0 ; i < humans.Size() ; i++) {
                    Human tmpHuman = (Human)humans.ElementAt(i);
	                if(tmpHuman == human) {
		                continue;
	                }
	                if(tmpHuman.visit_ != building) {
		                continue;
	                }
	                if(tmpHuman.queueThisNode_ != node) {
		                continue;
	                }
	                if(tmpHuman.queueIndex_ == -1) {
		                continue;
	                }
	                if(tmpHuman.deck_ != building.mapchip_.deck_) {
		                continue;
	                }
	                if(tmpHuman.queueIndex_ < last) {
		                last = tmpHuman.queueIndex_;
	                }
				    int q = 1;
				    if(tmpHuman.followers_ != null) {
				        q += tmpHuman.followers_.Size();
				    }
				    // Humans ahead, or at the head, count toward this human's slot, including
				    // their followers.
				    if(tmpHuman.queueIndex_ < index || tmpHuman.queueIndex_ == 0) {
					    humanIndex += q;
				    }
	            }
 		        // A non-head human with nobody counted ahead takes slot 1, so it does not overlap
 		        // the head at the node itself.
 		        if(humanIndex == 0 && index != 0) {
			        humanIndex = 1;
		        }
		        index = humanIndex;		
            }
            
		    data.ChipModel model = building.model_;
		    int [] cell = building.GetNodePosition(node);
		    int d = model.nodes_[node][9];
		
		    int x, y;
		    if(d == 0) {
			    x = 0; 
			    y = -1;
		    }else if(d == 1) {
			    x = 1; 
			    y = 0;
		    }else if(d == 2) {
			    x = 0; 
			    y = 1;
		    }else{
			    x = -1; 
			    y = 0;
		    }

		    // Each slot moves 10*(x-y) pixels in x and 5*(x+y) pixels in y. For example, direction
		    // 1 at index 2 gives (+20,+10). Index 0 stays on the node.
		    int xx = cell[0] + x * 5 * index * 2 - y * 5 * index * 2;
		    int yy = cell[1] + x * 5 * index  + y * 5 * index;
		
		    this.getOrderNodePosition[0] = xx;
		    this.getOrderNodePosition[1] = yy;
		    this.getOrderNodePosition[2] = 0;

		    return this.getOrderNodePosition;
	    }

	    /// <summary>
	    /// The format is an int length followed by one byte per value, 1 for true and 0 for false.
	    /// For example, {true,false} is written as the length 2, then 01, then 00.
	    /// </summary>
	    public byte[] BooleanToByteArray(bool[] bools)
	    {
		    ByteArrayOutputStream byteOut = new ByteArrayOutputStream();
		    StreamUtil.WriteInt(byteOut, bools.Length);
		    for(int i = 0 ; i < bools.Length ; i++) {
			    StreamUtil.WriteByte(byteOut, bools[i] ? (sbyte)1 : (sbyte)0);
		    }
		    byte []ret = byteOut.ToByteArray();
		    byteOut.Close();
		    return ret;
	    }
	
	    public bool[] SbyteArrayToBoolean(byte[] src)
        {
		    return SbyteArrayToBoolean(src, -1);
	    }

	    /// <summary>
	    /// A size of -1 takes the stored length. Otherwise the result has exactly size elements,
	    /// with extra elements left false and surplus stored values ignored. Only a stored byte of
	    /// 1 reads as true.
	    /// </summary>
	    public bool[] SbyteArrayToBoolean(byte[] src, int size)
        {
		    ByteArrayInputStream byteIn = new ByteArrayInputStream(src);
		    int n = StreamUtil.ReadInt(byteIn);
		    if(size == -1) {
			    size = n;
		    }
		    bool[] bools = new bool[size];
		    for(int i = 0 ; i < n && i < bools.Length ; i++) {
			    bools[i] = StreamUtil.ReadByte(byteIn) == 1 ? true : false;
		    }
		    byteIn.Close();
		    return bools;
	    }

	    /// <summary>
	    /// The format is an int length followed by each int, and it is read back by
	    /// SbyteArrayToInt.
	    /// </summary>
	    public byte[] IntToByteArray(int []ints)
	    {
		    ByteArrayOutputStream byteOut = new ByteArrayOutputStream();
		    StreamUtil.WriteInt(byteOut, ints.Length);
		    for(int i = 0 ; i < ints.Length ; i++) {
			    StreamUtil.WriteInt(byteOut, ints[i]);
		    }
		    byte []ret = byteOut.ToByteArray();
		    byteOut.Close();
		    return ret;
	    }

	    public int[] SbyteArrayToInt(byte[] src)
        {
		    return SbyteArrayToInt(src, -1);
	    }

	    /// <summary>
	    /// A size of -1 uses the stored length. Otherwise only the first size values are kept, and
	    /// missing values stay 0.
	    /// </summary>
	    public int[] SbyteArrayToInt(byte[] src, int size)
        {
		    ByteArrayInputStream byteIn = new ByteArrayInputStream(src);
		    int n = StreamUtil.ReadInt(byteIn);
		    if(size == -1) {
			    size = n;
		    }
		    int[] ints = new int[size];
		    for(int i = 0 ; i < n && i < ints.Length ; i++) {
			    ints[i] = StreamUtil.ReadInt(byteIn);
		    }
		    byteIn.Close();
		    return ints;
	    }

	    public bool UpdateFindItems(int timing)
	    {
		    return UpdateFindItems(timing, true, false);
	    }

	    public bool UpdateFindItems(int timing, bool popup)
	    {
		    return UpdateFindItems(timing, popup, false);
	    }

	    /// <summary>
	    /// Checks every non-null item with a find timing whose state_ is still 0 and whose timing
	    /// matches; a timing of -1 matches any. Items whose termsScript_ passes CheckTermScript are
	    /// marked found through SetFindItem. With onece set, the scan stops after the first find.
	    /// Returns whether anything was found.
	    /// </summary>
	    public bool UpdateFindItems(int timing, bool popup, bool onece)
        {
		    bool ret = false;
		    for(int i = 0 ; i < this.itemData_.Length ; i++) {
			    if(this.itemData_[i] == null) {
				    continue;
			    }
			    ItemData item = this.itemData_[i];
			    if(item.findTiming_ == -1) {
				    continue;
			    }
			    if(item.state_ != 0) {
				    continue;
			    }
			    if(timing != -1 && timing != item.findTiming_) {
				    continue;
			    }
			    bool found = CheckTermScript(this.itemData_[i].termsScript_);
			    if(found) {
				    SetFindItem(i, popup);
				    ret = true;
				    if(onece) {
					    break;
				    }
			    }
		    }
		
		
		    return ret;
	    }
	    

	
	    /// <summary>
	    /// Does nothing if the item is already in state 1. Otherwise it moves the item to state 1
	    /// and runs its execsScript_. A popup is queued only for items with saleNum_ above 0 in
	    /// category 1, when bit 2 of save_.ints[6] is set. The message text is chosen by
	    /// itemData.Check(1).
	    /// </summary>
	    public void SetFindItem(int item, bool popup)
	    {
		    ItemData itemData = this.itemData_[item];
		    if(itemData.state_ == 1) {
			    return;
		    }
		    itemData.ChangeState(1);
		    this.ExecuteScript(itemData.execsScript_, true);
		    
		    if(popup && itemData.saleNum_ > 0 && itemData.CheckCategory(1) && BitUtil.Check(save_.ints[6], 2)) {
		        if(itemData.Check(1)) {
		            AddPopupMessage(2, MyFormBase.LT("『<co=000080><0></co>』を入荷", itemData.name_));
		        }else{
		            AddPopupMessage(2, MyFormBase.LT("『<co=000080><0></co>』が新発売", itemData.name_));
		        }
		    }
	    }
	
	    /// <summary>
	    /// Collects investments in state 0 with a nonzero updateInterval_ that matches type (-1
	    /// matches any) and whose terms pass. It then unlocks them in ascending cost order and
	    /// returns how many were unlocked. With once set, only the cheapest one is unlocked.
	    /// </summary>
	    public int UpdateFindInvest(bool popup, bool once, int type)
        {
		    int ret = 0;
		    Vector invs = new Vector();
		    for(int i = 0 ; i < this.investData_.Length ; i++) {
			    InvestData inv = this.investData_[i];
			    if(inv.state_ != 0 || inv.updateInterval_ == 0) {
				    continue;
			    }
			    if(type != -1 && type != inv.updateInterval_) {
				    continue;
			    }
			    bool found = CheckTermScript(this.investData_[i].termsScript_);
			    if(found) {
				    invs.AddElement(this.investData_[i]);
			    }
		    }

		    // This bubble pass moves the cheapest remaining entry from the end down to position i
		    // on each outer step. For example, costs [30,10,20] end up as [10,20,30].
		    for(int i = 0 ; i < invs.Size() - 1; i++) {
			    for(int j = invs.Size() - 1; j > i; j--) {
				    InvestData prev = (InvestData)invs.ElementAt(j - 1);
				    InvestData next = (InvestData)invs.ElementAt(j);
				    if(prev.GetCost() >= next.GetCost()) {
					    object tmp = invs.ElementAt(j);
					    invs.SetElementAt(invs.ElementAt(j - 1), j);
					    invs.SetElementAt(tmp, j - 1);
				    }
			    }
		    }

            for(int i = 0 ; i < invs.Size() ; i++) {
                InvestData inv = (InvestData)invs.ElementAt(i);
			    SetFindInvest(inv.id_, popup);
			    ret++;
			    if(once) {
				    break;
			    }
		    }
		
		    return ret;
	    }

    }
}
