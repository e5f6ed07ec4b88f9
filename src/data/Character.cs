/*
 * Holds one character's definition, parsed from a tab-separated line, together with the per-game
 * values that change during play. The constructor stores the id and calls Load, which fills the
 * definition fields in column order and applies defaults. NewGame then copies the first* values
 * into their live fields and sets the starting state through ChangeState. ChangeState reads every
 * character in the shared AppData list, so hope depends on how many others are already found, and
 * it records each find in the system save. Serialize and Deserialize must keep the same field
 * order, with an extra block only for judge characters.
 */
using java.io;
using java.lang;
using bririlin.unity.util;
using System;

namespace data{
	public class Character : BaseData {



		/// <summary>
		/// Check only works after Load has read flag_ from the line, so nothing here may test flags
		/// before Load.
		/// </summary>
		public Character(int id , string src) {
			this.id_ = id ;
			Load( src ) ;
		}
		
		
		public const int STATE_UNFINDED = 0 ;
		public const int STATE_FINDED = 1 ;
		public const int ID_SCHAIR = 3 ;
		public const int ID_CRUTCH = 8 ;
		
		
		public const int FLAG_CUSTOMER	= 1  ;//顧客になるか
		public const int FLAG_INIT_FIND = 2  ;//最初から発見済みか
		public const int FLAG_AUTO_HOPE = 4  ;//希望が操作されるか
		public const int FLAG_INIT_SLOT = 8  ;//最初から参加人物に空きがあるか
		public const int FLAG_SPECIAL = 16 ;//特別イベント出現顧客かどうか
		public const int FLAG_KFAMILY = 32 ;//ケフィア一族
		public const int FLAG_MAIN_PEOPLE = 64 ;//主要参加人物
		public const int FLAG_SUB_PEOPLE = 128 ;//それ以外の参加人物
		public const int FLAG_JUDGE = 256 ;//ジャッジ参加
		public const int FLAG_KING = 512 ;//キングになるか
		public const int FLAG_GENERAL_HEAD	= 1024  ;//ヘッド差し替え顧客
		public const int FLAG_GENERAL_BODY	= 2048  ;//ボディ差し替え顧客
		public const int FLAG_UNIQUE = 4096  ;//GERNAL_HEADから抹消された固有キャラクタ
		
		
		public const int ESTIMATION_MAX = 5 ;
		
		
		public const int GENDER_MALE = 0 ;
		public const int GENDER_FEMALE = 1 ;
		public const int AGE_YOUNG = 0 ;
		public const int AGE_MIDDLE = 1 ;
		public const int AGE_OLD = 2 ;
		public const int AGE_END = 3 ;
		public const int PHYSIQUE_NORMAL = 0 ;
		public const int PHYSIQUE_OLD = 1 ;
		public const int PHYSIQUE_CHILD = 2 ;
		
		public const int POPULARITY_MAX = 100 ;
		
		public const int VISITOREVENT_PUBLICITY = 0 ;
		public const int VISITOREVENT_ITEM = 1 ;
		public const int VISITOREVENT_LODGING = 2 ;
		public const int VISITOREVENT_MONEYUP = 3 ;
		public const int VISITOREVENT_BUILDUP = 4 ;
		public const int VISITOREVENT_VOTE = 5 ;
		/// <summary>
		/// The six strings are indexed by the VISITOREVENT_ constants 0 to 5.
		/// </summary>
		public static readonly string [] VISITOREVENTSTR = new string[] {
		   "宣伝効果", "ｱｲﾃﾑ発見効果", "連泊効果", "所持金の増額効果", "施設の強化効果","ｶﾞｲﾄﾞへ多めに投票"
		  } ;
		public static readonly int [] ROOM_RANK = new int [] {
			2 ,28 , 46 
		  } ;
		
		public const int SPEVTTIMING_FACILITY = 0 ;
		public const int SPEVTTIMING_CHECKOUT = 1 ;
		/// <summary>
		/// Shared by all characters and fetched in the first Load, so ChangeState and GetMoney need
		/// at least one Load to have run.
		/// </summary>
		private static main.AppData apdat_ ;
		
		
		public string name_ = null ;
		public int hometown_ = 0 ;
		public int gender_ = 0 ;
		public int age_ = 0 ;
		private int money_ = 0 ;
		public int firstHope_ = 0 ;
		public int firstFan_ = 0 ;
		public int head_ = 0 ;
		public int [] body_ = null ;
		public int talk_ = 0 ;
		public int sunglasses_ = 0 ;
		public int physique_ = 0 ;
		public int height_ = 0 ;
		public int firstSatisfactionMax_ = 0 ;
		public int visitorEventType_ = 0 ;
		public int [] visitorEventArg_ = null ;
		public int specialFacility_ = 0 ;
		public int [][] specialTermScript_ = null ;
		public int [][] specialExecScript_ = null ;
		public string explain_ = null ;
		public int satisfactionMax_ = 0 ;
		public int hope_ = 0 ;
		public int fan_ = 0 ;
		public int lodgingCount_ = 0 ;
		public int visitorEventCount_ = 0 ;
		public int visitorEventLodgingCount_ = 0 ;
		public int customersCount_ = 0 ;
		public int fanUpCount_ = 0 ;
		public int estimation_ = 0 ;
		public int lastMonthProfit_ = 0 ;
		public int thisMonthProfit_ = 0 ;
		public int reserve_ = 0 ;
		public bool new_ = false ;
		public bool specialEventEnable_ = false ;
		public int state_ = 0 ;
		
		public static int [] interestsFacilitys_ = null ;

		public static int [] modelToInterestTable_ = null ;

		
		/// <summary>
		/// Resets the live values from the loaded first* values; specialExecScript_ must already be
		/// set by Load.
		/// </summary>
		public void NewGame() {
			hope_ = firstHope_ ;
			fan_ = firstFan_ ;
			fanUpCount_ = 0 ;
			estimation_ = 0 ;
			new_ = false ;
			lastMonthProfit_ = 0 ;
			thisMonthProfit_ = 0 ;
			lodgingCount_ = 0 ;
			visitorEventCount_ = 0 ;
			visitorEventLodgingCount_ = 0 ;
			specialEventEnable_ = false ;
			satisfactionMax_ = firstSatisfactionMax_ ;
			// An empty exec script leaves the special event disabled.
			if (specialExecScript_.Length > 0) {
				specialEventEnable_ = true ;
			}
			// The state is always reset to unfound first, so auto-hope is recomputed even for
			// characters found from the start. For king characters, each ChangeState call adds to
			// satisfactionMax_, which was reset just above.
			ChangeState( STATE_UNFINDED ) ;
			if (Check(FLAG_INIT_FIND)) {
				ChangeState( STATE_FINDED ) ;
			}
		}


		/// <summary>
		/// Expects 26 columns: name, hometown, gender, age, money, first hope, first fan, head, six
		/// body values, talk, sunglasses, physique, height, first satisfaction max, visitor event
		/// type, event args, special facility, two scripts, explanation, flags. A shorter line
		/// throws when the index runs past the array.
		/// </summary>
		public void Load(string src) {
			if (apdat_==null) {
				apdat_ = main.AppData.GetInstance() ;
			}
			
			
			int index = 0 ;
			string [] splits = StringUtil.Split( src , "\t" ) ;
			name_ = splits[index ++];
			hometown_ = JInteger.ParseInt( splits[index ++] );
			gender_ = JInteger.ParseInt( splits[index ++] );
			age_ = JInteger.ParseInt( splits[index ++] );
			money_ = JInteger.ParseInt( splits[index ++] );
			firstHope_ = JInteger.ParseInt( splits[index ++] );
			firstFan_ = JInteger.ParseInt( splits[index ++] );
			head_ = JInteger.ParseInt( splits[index ++] );
			body_ = new int[6];
			for (int i=0;i<body_.Length;i++) { 
				body_[i] = JInteger.ParseInt( splits[index ++] ) ;
			}
			talk_ = JInteger.ParseInt( splits[index ++] );
			sunglasses_ = JInteger.ParseInt( splits[index ++] );
			physique_ = JInteger.ParseInt( splits[index ++] );
			height_ = JInteger.ParseInt( splits[index ++] );
			firstSatisfactionMax_ = JInteger.ParseInt( splits[index ++] );
			visitorEventType_ = JInteger.ParseInt( splits[index ++] );
			visitorEventArg_ = main.AppData.GetIntArray( splits[index ++] );
			specialFacility_ = JInteger.ParseInt( splits[index ++] );
			specialTermScript_ = EventData.ReadScript( splits[index ++] );
			specialExecScript_ = EventData.ReadScript( splits[index ++] );
			explain_ = splits[index ++] ;
			flag_ = JInteger.ParseInt( splits[index ++] );
			
			// A first body slot of -1 takes the head value, unless head is also -1.
			if (body_[0] == -1 && head_ != -1) {
				body_[0] = head_ ;
			}
			// Characters found from the start get at least 10 first fans; for example, 0 becomes
			// 10.
			if (Check(FLAG_INIT_FIND) && firstFan_ <= 0) {
				firstFan_ = 10 ;
			}
			// NewGame resets fanUpCount_ to 0, so this count is lost once a game starts.
			if (firstFan_ > 0) {
				fanUpCount_ ++ ;
			}
			
		}
		
		
		/// <summary>
		/// Auto-hope characters recompute hope as firstHope_ plus the found customer auto-hope
		/// characters divided by 7 for kings or by 4 otherwise. For example, 9 such characters give
		/// a non-king +2 and a king +1. This character counts only if it was already found, because
		/// state_ is set after counting.
		/// </summary>
		public void ChangeState(int state) {
			if (Check(FLAG_AUTO_HOPE)) {
				int count = 0 ;
				for (int i=0;i<apdat_.characters_.Length;i++) {
					Character chara = apdat_.characters_[i] ;
					if ( chara.state_ == STATE_FINDED && chara.Check( FLAG_CUSTOMER )
						&& chara.Check( FLAG_AUTO_HOPE ) ) {
						count ++ ;
					}
				}
				hope_ = firstHope_ ;
				if (Check(FLAG_KING)) {
					int kingCount = 0 ;
					for (int i=0;i<apdat_.characters_.Length;i++) {
						Character chara = apdat_.characters_[i] ;
						if ( chara.state_ == STATE_FINDED && chara.Check( FLAG_KING ) ) {
							kingCount ++ ;
						}
					}
					// Adds 5 per found king on every call, without resetting, so repeated calls
					// accumulate.
					satisfactionMax_ += kingCount * 5 ;
					hope_ += count / 7 ;
				}
				else {
					hope_ += count / 4 ;
				}
			}
			state_ = state ;
			if (state == STATE_FINDED && Check(FLAG_CUSTOMER)) {
				new_ = true ;
			}
			if (state_ == STATE_FINDED) {
				// Marks this id in the first save table, so id_ must be a valid index there.
				apdat_.sysSave_.bins[0][id_] = 1 ;
			}
		}

		/// <summary>
		/// The first three counters are cast to short, so values outside the short range are
		/// truncated.
		/// </summary>
		public void Serialize(OutputStream os) {
			StreamUtil .WriteShort(os , (short)state_);
			StreamUtil .WriteShort(os , (short)lodgingCount_);
			StreamUtil .WriteShort(os , (short)customersCount_) ;
			StreamUtil .WriteInt(os , satisfactionMax_);
			StreamUtil .WriteInt(os , hope_);
			StreamUtil .WriteInt(os , fan_);
			StreamUtil .WriteInt(os , estimation_) ;
			StreamUtil .WriteInt(os , lastMonthProfit_) ;
			StreamUtil .WriteInt(os , thisMonthProfit_) ;
			StreamUtil .WriteInt(os , visitorEventCount_) ;
			StreamUtil .WriteInt(os , visitorEventLodgingCount_) ;
			StreamUtil .WriteBoolean(os , specialEventEnable_) ;
			StreamUtil .WriteBoolean(os , new_) ;
						
			// Judge characters also write their profile and appearance fields, which Deserialize
			// reads back in the same order.
			if (Check(FLAG_JUDGE)) {
				StreamUtil .WriteInt(os , hometown_);
				StreamUtil .WriteInt(os , gender_);
				StreamUtil .WriteInt(os , age_);
				StreamUtil .WriteInt(os , money_);
				StreamUtil .WriteInt(os , head_) ;
				for (int i=0;i<body_.Length;i++) {
					StreamUtil .WriteInt(os , body_[i]) ;
				}
				StreamUtil .WriteInt(os , talk_) ;
				StreamUtil .WriteInt(os , sunglasses_) ;
				StreamUtil .WriteInt(os , physique_) ;
				StreamUtil .WriteInt(os , height_) ;
			}
		}


		/// <summary>
		/// Must mirror Serialize. body_ must already exist from Load, and the loaded flags decide
		/// whether the judge block is read.
		/// </summary>
		public void Deserialize(InputStream stream) {
			state_ = StreamUtil .ReadShort(stream);
			lodgingCount_ = StreamUtil .ReadShort(stream);
			customersCount_ = StreamUtil .ReadShort(stream);
			satisfactionMax_ = StreamUtil .ReadInt(stream);
			hope_ = StreamUtil .ReadInt(stream);
			fan_ = StreamUtil .ReadInt(stream);
			estimation_ = StreamUtil .ReadInt(stream);
			lastMonthProfit_ = StreamUtil .ReadInt(stream);
			thisMonthProfit_ = StreamUtil .ReadInt(stream);
			visitorEventCount_ = StreamUtil .ReadInt(stream);
			visitorEventLodgingCount_ = StreamUtil .ReadInt(stream);
			specialEventEnable_ = StreamUtil .ReadBoolean(stream);
			new_ = StreamUtil .ReadBoolean(stream);

			
			if (Check(FLAG_JUDGE)) {
				hometown_ = StreamUtil .ReadInt(stream);
				gender_ = StreamUtil .ReadInt(stream);
				age_ = StreamUtil .ReadInt(stream);
				money_ = StreamUtil .ReadInt(stream);
				head_ = StreamUtil .ReadInt(stream);
				for (int i=0;i<body_.Length;i++) {
					body_[i] = StreamUtil .ReadInt(stream);
				}
				talk_ = StreamUtil .ReadInt(stream);
				sunglasses_ = StreamUtil .ReadInt(stream);
				physique_ = StreamUtil .ReadInt(stream);
				height_ = StreamUtil .ReadInt(stream) ;
				// A restored judge character never keeps hometown -1, so GetMoney scales its money
				// by a country.
				if (hometown_ == -1) {
					hometown_ = 0 ;
				}
			}
		}
		
		
		public int GetSatisfactionMax() {
			return satisfactionMax_ ;
		}
		
		/// <summary>
		/// Fans above 10 raise the cap quadratically. For example, fan 30 gives slide 20 and 30 +
		/// 400*10/100 = 70, while fan 10 or less gives 30.
		/// </summary>
		public int GetEstimationMax() {
			int slideFan = main.AppData.ClampMin( fan_ - 10 , 0 ) ;
			return 30 + slideFan * slideFan * 10 / POPULARITY_MAX ;
		}
		
		public bool CheckNormalCustomer() {
			return Check(FLAG_CUSTOMER) && !Check(FLAG_SPECIAL) && !Check(FLAG_KFAMILY) ;
		}
	
		/// <summary>
		/// Money of 1000 or more, or no hometown, is returned as is. Smaller amounts are scaled by
		/// the country's finance out of 100; for example, 500 with finance 80 gives 400.
		/// </summary>
		public int GetMoney() {
			if (money_ >= 1000 || hometown_ == -1) {
				return money_ ;
			}
			CountryData cdat = apdat_.countryData_[hometown_] ;
			return money_ * cdat.finance_ / POPULARITY_MAX ;
		}
		
		/// <summary>
		/// Both body tests look only at the first body slot, which Load may have filled from head_.
		/// </summary>
		public bool IsChimpan() {
			return body_[0] == 34 ;
		}
		
		public bool IsBririlin() {
			return body_[0] == 33 ;
		}
	}
}
