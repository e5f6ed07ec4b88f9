namespace game
{
	/** 経路探索で扱うマップチップの候補 */
	public class MapChipNode
	{
		public MapChip mapchip_; // 対象のマップチップ
		public int cost_; // そこまでの移動コスト
		public int arg_; // 付加情報(階段の出口側 0:左 1:右)

		public MapChipNode(MapChip mapchip, int cost, int arg)
		{
			mapchip_ = mapchip;
			cost_ = cost;
			arg_ = arg;
		}
	}
}
