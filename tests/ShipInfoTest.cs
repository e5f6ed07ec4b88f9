using System.Linq;
using Xunit;

namespace tests
{
	/// <summary>Ship information, the facility list and its sorting, the dictionaries.</summary>
	public class ShipInfoTest
	{
		static int RowOf(GameRun game, string text)
		{
			foreach ((string text, int x, int y) s in game.Host.Screen())
			{
				if (s.text == text) return s.y;
			}
			return -1;
		}

		[Fact]
		public void TheFacilityListSortedByChargeComesOutInChargeOrder()
		{
			GameRun game = GameRun.NewGame();
			// 花壇 (charge 0) where the cursor starts, then 売店 (charge 200, first of category 2) ten steps right of it.
			game.Run("key soft2\nwait 5\nkey ok\nuntil 決めましょう 200\nkey ok\nwait 5\nkey down\nkey ok");
			game.Until("もできます。", 200);
			game.Run("key ok\nwait 5\nkey ok\nwait 5\nkey soft2\nwait 5");
			game.Run("key soft2\nwait 5\nkey ok\nwait 5\nkey right\nkey right\nkey right\nkey right\nkey ok\nwait 5");
			game.Run(string.Concat(Enumerable.Repeat("key right\n", 10)) + "key ok\nwait 5\nkey soft2\nwait 100");
			// 情報 -> 施設一覧 -> 全て -> the sort key 並替 -> 料金 (third entry).
			game.Run("key soft2\nwait 5\nkey down\nkey down\nkey ok\nwait 5\nkey ok\nwait 5\nkey ok\nwait 5");
			Assert.True(game.Host.OnScreen("全ての施設一覧"));
			game.Run("key soft1\nwait 5\nkey down\nkey down\nkey ok\nwait 5");
			Assert.True(RowOf(game, "売店1号") < RowOf(game, "花壇1号"));
			// The same key again turns the order round.
			game.Run("key ok\nwait 5");
			Assert.True(RowOf(game, "花壇1号") < RowOf(game, "売店1号"));
		}
	}
}
