/*
 * Supplies the shared id and bit-flag fields for data records; Check tests flag bits.
 */
namespace data {

	public class BaseData {
		
		////////////////////////////////
		
		public int id_;
		public int flag_;

		////////////////////////////////
		
		public bool Check(int bit) {
			return (flag_ & bit) != 0;
		}
	}
}
