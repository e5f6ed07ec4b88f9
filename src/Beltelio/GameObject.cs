/*
 * Defines one integer code for a kind of Z-sorted object.
 */
namespace Beltelio {
	// Zソートオブジェクトの種類
	public class GameObject {
		public const int AGR_MAPCHIP_LAYOUT = 4;	// リソースデータのSEB
	}
}
