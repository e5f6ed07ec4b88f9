/*
 * A single constant giving the length of a day in seconds.
 */
namespace form {
	public class SaveData {
		public const int ONEDAY_SEC = 86400;	// 一日の秒数
	}
}
