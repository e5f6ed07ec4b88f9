/*
 * Copies numbered data files from StreamingAssets into record store 1, stopping at the first
 * missing number. FirstTimeCopyStorage keeps the enumerator it returns, so the
 * IsCreateRecordStoreOK setter can run that same copy to the end on the spot; any later step of
 * the enumerator then finds it already finished.
 */
using System.Collections;
using UnityEngine;
using bririlin.unity.io;

namespace Assets.Scripts.data {

	/// <summary>
	/// 初回起動時、StreamingAssets/store1/ の n.dat (n = 0, 1, 2, ... 途切れるまで) を記録ストア1の
	/// レコード n に写す。記録ストアは BootForm.InitApp が作り直した直後で空なので、追加順がレコード番号になる。
	/// </summary>
	public class MonkeyForBanhao
	{
		private static MonkeyForBanhao instance = null;
		private static bool isCreateRecordStoreOK = false;
		private IEnumerator copy_ = null;

		public MonkeyForBanhao()
		{
			
		}

		public static MonkeyForBanhao GetInstance ()
		{
			if(instance == null) {
				instance = new MonkeyForBanhao();
			}
			return instance;
		}

		/// <summary>
		/// BootForm.InitApp が記録ストアを作った直後に立てる。BootForm はこの後すぐ読み込みスレッドで
		/// 記録ストア1を読むので、次のフレームを待たずにここで写し終える。
		/// </summary>
		public static bool IsCreateRecordStoreOK {
			get {
				return isCreateRecordStoreOK;
			}
			set {
				isCreateRecordStoreOK = value;
				if (value && instance != null && instance.copy_ != null) {
					while (instance.copy_.MoveNext()) {
					}
				}
			}
		}

		public IEnumerator FirstTimeCopyStorage() {
			copy_ = CopyStorage();
			return copy_;
		}

		private IEnumerator CopyStorage() {
			// Until the flag is set, each step yields, so a coroutine stepped by the engine waits
			// here without copying anything.
			while (!isCreateRecordStoreOK) {
				yield return null;
			}
			RecordStore rs = null;
			try {
				rs = RecordStore.OpenRecordStore(1);
				for (int n = 0; ; n++) {
					string path = Application.streamingAssetsPath + "/store1/" + n + ".dat";
					if (!System.IO.File.Exists(path)) {
						break;
					}
					rs.AddRecord(System.IO.File.ReadAllBytes(path));
				}
			}
			finally {
				// The store is closed even when reading a file throws.
				if (rs != null) {
					rs.CloseRecordStore();
				}
			}
		}
	}
}
