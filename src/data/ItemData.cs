/*
 * Turns one tab-separated text record into an item definition, then keeps the item's per-game
 * state: sale, buy and use counts, found state, new mark, arrival month, price and stock. `Load`
 * must run first, since `NewGame` seeds that state from the loaded purchase data and first stock.
 * `Serialize` and `Deserialize` then carry the state across saves in one fixed field order.
 * `ChangeState` and `RaisePrice` update it during play. They reach shared game data through the
 * static `apdat_`: category data, chip models, system save bins and the list of all items.
 */
using java.lang;
namespace data { 
	//! アイテムデータ
	public class ItemData : BaseData {
		//! 到着フラグ
		public const int FLAG_ARRIVAL=1<<0;
		//! 一点フラグ
		public const int FLAG_UNIQUE=1<<1;
		//! 無限フラグ
		public const int FLAG_INFINITY=1<<2;
		//! 自動到着フラグ
		public const int FLAG_AUTO_ARRIVAL=1<<3;
		//! 使用フラグ
		public const int FLAG_USE=1<<4;
		//! 完了到着フラグ
		public const int FLAG_COMPL_ARRIVAL=1<<6;
		//! 発明フラグ
		public const int FLAG_ETC_ITEM=1<<7;
		
		//! 仕入れデータ（価格）
		public const int PURCHASE_PRICE=0;
		//! 仕入れデータ（数）
		public const int PURCHASE_NUM=1;
		//! 仕入れデータ（増加）
		public const int PURCHASE_RAISE=2;
		//! 取引効果（満足度）
		public const int TRADEEFF_SATISFACTION=-1;
		//! 取引効果（お金）
		public const int TRADEEFF_MONEY=-2;
		
		//! 到着データ（個数）
		public const int ARRIVAL_MAX=0;
		//! 到着データ（間隔）
		public const int ARRIVAL_INTERVAL=1;
		//! 到着データ（投入増加値）
		public const int ARRIVAL_THROW_INTERVAL=2;
		//! 到着データ（絆レベル差による減少値）
		public const int ARRIVAL_DIFFICULTY=3;
		
		//! 状態（未発見）
		public const int STATE_UNFINDED=0;
		//! 状態（発見済み）
		public const int STATE_FINDED=1;

		//! 効果（値段）
		public const int EFF_PRICE=-1;
		//! 効果（品質）
		public const int EFF_QUALITY=-2;
		//! 効果（魅力）
		public const int EFF_CHARM=-3;
		
		//! アプリケーションデータ。
		public static main.AppData apdat_;
		//! 名前
		public string name_;
		//! カテゴリ
		public int category_;
		//! アイコン
		public int icon_;
		//! レア度
		public int preciousLevel_;
		//! 初回在庫
		public int firstStock_;
		//! 初発見時期
		public int findTiming_;
		//! 到着データ
		public int[] arrivalData_;
		//! 仕入れデータ
		public int[] purchaseData_;
		//! 仕入れ時イベント
		public int[][] purchaseScript_;
		//! 関連施設
		public int[] relationFacility_;
		//! 登録条件
		public int[] relationRegist_;
		//! 使用効果
		public int[][][] relationUseEffect_;
		//! 特別設定用（施設）
		public int specialSettingFacility_;
		//! 特別設定用（値段）
		public int specialSettingPrice_;
		//! 特別設定用（品質）
		public int specialSettingQuality_;
		//! 特別設定用（魅力）
		public int specialSettingCharm_;
		//! 特別設定用（時間）
		public int specialSettingTime_;
		//! 特別設定用（原価）
		public int specialSettingCost_;
		//! データ
		public int[][] data_;
		//! 条件イベント
		public int[][] termsScript_;
		//! 実行イベント
		public int[][] execsScript_;
		//! 説明文
		public string explain_;

		//! 状態
		public int state_;
		//! 売り個数
		public int saleNum_;
		//! 買い個数
		public int buyNum_;
		//! 使用個数
		public int useNum_;
		//! 到着した月
		public int arrivalMonth_;
		//! 値段
		int price_;
		//! 在庫
		public int stock_;
		//! 新着
		public bool new_;
		
		/// <summary>
		/// The first item built fetches the `AppData` instance into the static `apdat_`, which
		/// every item then shares.
		/// </summary>
		public ItemData(int no, string src) {
			if(apdat_==null) {
				apdat_=main.AppData.GetInstance();
			}
			id_=no;
			Load(src);
		}
		//! テキスト読み込み。
		public void Load(string src) {
			// Columns are read strictly in order, each `loadIndex++` consuming one, so a record
			// with too few columns fails on the array index.
			int loadIndex=0;
			string[] text=bririlin.unity.util.StringUtil.Split(src,"\t");
			name_=text[loadIndex++];
			category_=JInteger.ParseInt(text[loadIndex++]);
			icon_=JInteger.ParseInt(text[loadIndex++]);
			firstStock_=JInteger.ParseInt(text[loadIndex++]);
			preciousLevel_=JInteger.ParseInt(text[loadIndex++]);
			findTiming_=JInteger.ParseInt(text[loadIndex++]);
			arrivalData_=main.AppData.GetIntArray(text[loadIndex++]);
			purchaseData_=main.AppData.GetIntArray(text[loadIndex++]);
			purchaseScript_=EventData.ReadScript(text[loadIndex++]);
			relationFacility_=main.AppData.GetIntArray(text[loadIndex++]);
			relationRegist_=main.AppData.GetIntArray(text[loadIndex++]);
			relationUseEffect_=main.AppData.GetInt3Array(text[loadIndex++]);
			specialSettingFacility_=JInteger.ParseInt(text[loadIndex++]);
			specialSettingPrice_=JInteger.ParseInt(text[loadIndex++]);
			specialSettingQuality_=JInteger.ParseInt(text[loadIndex++]);
			specialSettingCharm_=JInteger.ParseInt(text[loadIndex++]);
			specialSettingTime_=JInteger.ParseInt(text[loadIndex++]);
			specialSettingCost_=JInteger.ParseInt(text[loadIndex++]);
			data_=main.AppData.GetInt2Array(text[loadIndex++]);
			termsScript_=EventData.ReadScript(text[loadIndex++]);
			execsScript_=EventData.ReadScript(text[loadIndex++]);
			explain_=text[loadIndex++];
			flag_=JInteger.ParseInt(text[loadIndex++]);
			// For categories 4 to 7 the loaded icon is replaced by 100 plus `data_[0][0]`, e.g. 3
			// gives icon 103; `data_` must then have a first row with at least one value.
			if(category_==4 || category_==5 || category_==7 || category_==6) icon_=100+data_[0][0];
		}
		//! カテゴリデータを取得。
		public CategoryData GetCategoryData() {
			return apdat_.categoryData_[category_];
		}
		//! カテゴリ内からフラグを検索。
		public bool CheckCategory(int flag) {
			return GetCategoryData().Check(flag);
		}
		//! ゲーム開始を通知する。
		public void NewGame() {
			// Per-game state starts from definition data: sales at the purchase count, price at
			// the purchase price, stock at `firstStock_`.
			saleNum_=purchaseData_[PURCHASE_NUM];
			buyNum_=0;
			useNum_=0;
			state_=STATE_UNFINDED;
			new_=false;
			arrivalMonth_=0;
			price_=purchaseData_[PURCHASE_PRICE];
			stock_=firstStock_;
			// `relationRegist_` and `relationFacility_` are walked as parallel arrays by the same
			// index; where the entry is 2, that facility's chip model gets `itemUseNum_` for this
			// item set to 1.
			for(int i=0;i<relationRegist_.Length;i++) {
				ChipModel chipModel=apdat_.chipModels_[relationFacility_[i]];
				if(relationRegist_[i]==2) {
					chipModel.itemUseNum_[id_]=1;
				}
			}
		}
		//! デシリアライズ。
		public void Deserialize(java.io.InputStream stream) {
			// Read order must match `Serialize` exactly: three ints, state byte, bool, three ints.
			saleNum_=bririlin.unity.util.StreamUtil.ReadInt(stream);
			buyNum_=bririlin.unity.util.StreamUtil.ReadInt(stream);
			useNum_=bririlin.unity.util.StreamUtil.ReadInt(stream);
			state_=bririlin.unity.util.StreamUtil.ReadByte(stream);
			new_=bririlin.unity.util.StreamUtil.ReadBoolean(stream);
			arrivalMonth_=bririlin.unity.util.StreamUtil.ReadInt(stream);
			price_=bririlin.unity.util.StreamUtil.ReadInt(stream);
			stock_=bririlin.unity.util.StreamUtil.ReadInt(stream);
			// A category 8 item loaded as found gets its `bins[7]` entry set to 1, as
			// `ChangeState` does on discovery.
			if(category_==8 && apdat_.sysSave_.bins[7][id_]==0 && state_==STATE_FINDED) {
				apdat_.sysSave_.bins[7][id_]=1;
			}
		}
		//! シリアライズ。
		public void Serialize(java.io.OutputStream os) {
			bririlin.unity.util.StreamUtil.WriteInt(os,saleNum_);
			bririlin.unity.util.StreamUtil.WriteInt(os,buyNum_);
			bririlin.unity.util.StreamUtil.WriteInt(os,useNum_);
			// State is narrowed to `sbyte`, so only values in that range survive a save.
			bririlin.unity.util.StreamUtil.WriteByte(os,(sbyte)state_);
			bririlin.unity.util.StreamUtil.WriteBoolean(os,new_);
			bririlin.unity.util.StreamUtil.WriteInt(os,arrivalMonth_);
			bririlin.unity.util.StreamUtil.WriteInt(os,price_);
			bririlin.unity.util.StreamUtil.WriteInt(os,stock_);
		}
		//! 仕入れ原価を取得。
		public int GetPurchaseCost() {
			// Items whose category lacks flag 1 report zero cost; others report the current
			// `price_`, which `RaisePrice` raises.
			if(!CheckCategory(1)) {
				return 0;
			}
			return price_;
		}
		//! 施設リストからインデックスを検索。
		public int SearchFacility(int modelId) {
			// Returns the first matching position, or -1; the position also indexes
			// `relationRegist_`.
			for(int i=0;i<relationFacility_.Length;i++) {
				if(relationFacility_[i]==modelId) {
					return i;
				}
			}
			return -1;
		}
		//! 状態変更
		public void ChangeState(int state) {
			// Side effects fire only on the unfound-to-found change; any other call just stores
			// the new state.
			if(state_==STATE_UNFINDED && state==STATE_FINDED) {
				if(CheckCategory(1) || category_==8) {
					new_=true;
				}
				// Pushes sub form 52 carrying this item when the facility setting is 138 and
				// `data_[0][0]` is nonzero.
				if(specialSettingFacility_==138 && data_[0][0]!=0) {
					form.SubForm subForm=new form.SubForm(52);
					subForm.item_=this;
					apdat_.Push(subForm);
				}
				if(category_==8 && apdat_.sysSave_.bins[7][id_]==0) {
					apdat_.sysSave_.bins[7][id_]=1;
				}
			}
			state_=state;
		}
		//! 高騰値を計算。
		public void RaisePrice() {
			int buyNumTotal=0;
			for(int i=0;i<apdat_.itemData_.Length;i++) {
				if(apdat_.itemData_[i].buyNum_>0) {
					buyNumTotal+=apdat_.itemData_[i].buyNum_;
				}
			}
			
			// Nothing changes unless the raise value is positive. Items with `FLAG_ETC_ITEM` get a
			// smaller raise as `buyNum_` grows: up to 5 keeps 90%, each band of 5 drops 10 points,
			// and above 35 keeps 20%. E.g. a raise of 1000 with `buyNum_` 12 becomes 700.
			if(purchaseData_[PURCHASE_RAISE]>0) {
				int raiseUp=purchaseData_[PURCHASE_RAISE];
				if(Check(FLAG_ETC_ITEM)) {
					if(buyNum_<=5) {
						raiseUp=raiseUp*90/100;
					} else if(buyNum_<=10) {
						raiseUp=raiseUp*80/100;
					} else if(buyNum_<=15) {
						raiseUp=raiseUp*70/100;
					} else if(buyNum_<=20) {
						raiseUp=raiseUp*60/100;
					} else if(buyNum_<=25) {
						raiseUp=raiseUp*50/100;
					} else if(buyNum_<=30) {
						raiseUp=raiseUp*40/100;
					} else if(buyNum_<=35) {
						raiseUp=raiseUp*30/100;
					} else {
						raiseUp=raiseUp*20/100;
					}
				}
				// The price is capped by `ClampMax` at 10,000,000, then cut down to a multiple of
				// 100. E.g. 12,345 + 700 = 13,045 becomes 13,000, and 13,000 + 90 stays 13,000.
				price_=main.AppData.ClampMax(price_+raiseUp,10000000);
				price_=price_/100*100;
			}
		}
	}
}
