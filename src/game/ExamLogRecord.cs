/*
 * Records one exam of a building: where its chip sits, a copy of its bonus values, the items,
 * partner, score, the judge's aura level and whether talk happened. It saves and loads these in
 * one fixed order, and GetPriority ranks a record by partner and talk.
 */
using UnityEngine;

using main;
using data;

using bririlin.unity.util;
using java.lang;
using java.io;

namespace game {
	public class ExamLogRecord {
	
		public string name_;	// 名前
		public int model_;		// モデルタイプ
		public int deck_;
		public int xi_;
		public int yi_;
		public sbyte[] bonus_;
		public int[] item_;
		public int partner_;	// 相方
		public int score_;		// スコア
		public int aura_;
		public bool talk_;		// 説得したかどうか
	
		public ExamLogRecord() {
			AppData apdat = AppData.GetInstance();
			name_ = string.Empty;
			model_ = -1;
			deck_ = 0;
			xi_ = 0;
			yi_ = 0;
			// The bonus array is sized from AppData's bonus data and keeps that length, and Init
			// and Deserialize only fill it.
			bonus_ = new sbyte[apdat.bonusData_.Length];
			item_ = null;
			partner_ = -1;
			score_ = -1;
			aura_ = 0;
			talk_ = false;
		}
	
		// 試験情報をログに書き込む
		public void Init(Building building, Human judge, int score, int[] item, int partner, bool talk) {
			AppData apdat = AppData.GetInstance();
			MapChip mc = building.mapchip_;
			name_ = building.name_;
			model_ = mc.GetModelId();
			deck_ = mc.deck_;
			xi_ = mc.xi_;
			yi_ = mc.yi_;
			// Bonuses are copied by index, but the item array is kept by reference.
			if (building.bonusList_ != null) {
				for (int i = 0; i < building.bonusList_.Length; i++) {
					bonus_[i] = building.bonusList_[i];
				}
			}
			item_ = item;
			partner_ = partner;
			score_ = score;
			aura_ = judge.auraLevel_;
			talk_ = talk;
		}
	
		// 書き込み処理の入出力系
		public void Serialize(OutputStream os) {
			StreamUtil.WriteString(os, name_);
			StreamUtil.WriteInt(os, model_);
			StreamUtil.WriteInt(os, deck_);
			StreamUtil.WriteInt(os, xi_);
			StreamUtil.WriteInt(os, yi_);
			StreamUtil.WriteByte(os, (sbyte)bonus_.Length);
			for (int i = 0; i < bonus_.Length; i++) {
				StreamUtil.WriteByte(os, bonus_[i]);
			}
			// A null item list is saved as count 0 and comes back from Deserialize as an empty
			// array.
			if (item_ == null) {
				StreamUtil.WriteByte(os, (sbyte)0);
			} else {
				StreamUtil.WriteByte(os, (sbyte)item_.Length);
				for (int i = 0; i < item_.Length; i++) {
					StreamUtil.WriteInt(os, item_[i]);
				}
			}
			StreamUtil.WriteInt(os, partner_);
			StreamUtil.WriteInt(os, score_);
			StreamUtil.WriteInt(os, aura_);
			StreamUtil.WriteBoolean(os, talk_);
		}

		// 読み込み処理の入出力系
		public void Deserialize(InputStream stream) {
			name_ = StreamUtil.ReadString(stream);
			model_ = StreamUtil.ReadInt(stream);
			deck_ = StreamUtil.ReadInt(stream);
			xi_ = StreamUtil.ReadInt(stream);
			yi_ = StreamUtil.ReadInt(stream);
			// Reads every stored bonus to stay aligned with the stream but keeps only as many as
			// bonus_ holds. Slots without stored values keep what they had.
			int size = (int)StreamUtil.ReadByte(stream);
			for (int i = 0; i < size; i++) {
				sbyte bon = StreamUtil.ReadByte(stream);
				if (i < bonus_.Length)
					bonus_[i] = bon;
			}
			size = StreamUtil.ReadByte(stream);
			item_ = new int[size];
			for (int i = 0; i < item_.Length; i++) {
				item_[i] = StreamUtil.ReadInt(stream);
			}
			partner_ = StreamUtil.ReadInt(stream);
			score_ = StreamUtil.ReadInt(stream);
			aura_ = StreamUtil.ReadInt(stream);
			talk_ = StreamUtil.ReadBoolean(stream);
		}
		// スコアと一緒に感知したのか説得したかによる分類の値を返す
		// 高(大きい値)ほどパーフェクト
		public int GetPriority() {
			AppData apdat = AppData.GetInstance();
			int result = 0;
			if (this.partner_ != -1) {
				data.Character partner = apdat.characters_[this.partner_];
				if (partner.Check(4096)) {
					if (talk_)
						result = 4;
					else
						result = 3;
				} else if (talk_)
					result = 2;
				else
					result = 1;
			}
			return result;
		}
	}
}
