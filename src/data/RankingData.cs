/*
 * Turns one tab-separated text record into ranking data: a name, a bonus column split into groups,
 * and final and hint event scripts. The first instance built caches the shared `AppData`.
 */
using System;
using java.lang;
namespace data { 
	//! ランキングデータ
	public class RankingData : BaseData {
		//! アプリケーションデータ。
		public static main.AppData apdat_;
		//! 名前
		public string name_;
		//! ボーナス
		public int[][][] bonus_;
		//! 最終イベント
		public int[][] finalScript_;
		//! ヒントイベント
		public int[][] hintScript_;
		
		public RankingData(int no, string src) {
			if(apdat_==null) {
				apdat_=main.AppData.GetInstance();
			}
			id_=no;
			Load(src);
		}
		//! テキスト読み込み。
		public void Load(string src) {
			int loadIndex=0;
			string[] text=bririlin.unity.util.StringUtil.Split(src,"\t");
			name_=text[loadIndex++];
			// Each "@"-separated segment becomes one `bonus_` entry parsed as a 2D int array, so
			// "a@b@c" gives three entries.
			string[] textTerm=bririlin.unity.util.StringUtil.Split(text[loadIndex++],"@");
			bonus_=new int[textTerm.Length][][];
			for(int i=0;i<bonus_.Length;i++) {
				bonus_[i]=main.AppData.GetInt2Array(textTerm[i]);
			}
			finalScript_=EventData.ReadScript(text[loadIndex++]);
			hintScript_=EventData.ReadScript(text[loadIndex++]);
		}
	}
}
