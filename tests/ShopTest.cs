using Xunit;

namespace tests
{
	/// <summary>The shop: buying goods and facility items.</summary>
	public class ShopTest
	{
		[Fact]
		public void APurchasePaysThePriceAndAddsTheStock()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			// The shop opens as event 118's month does: bit 2 of save ints[6].
			app.save_.ints[6] |= 2;
			// Menu -> 購入 (second entry) -> OK buys the first item, 飾り.
			game.Run("key soft2\nwait 5\nkey down\nkey ok\nwait 5");
			Assert.True(game.Host.OnScreen("アイテムの購入"));
			long money = app.save_.lngs[0];
			dynamic item = app.itemData_[0];
			int price = item.GetPurchaseCost();
			game.Run("key ok\nwait 5");
			Assert.Equal(money - price, (long)app.save_.lngs[0]);
			Assert.Equal(1, (int)item.stock_);
			Assert.True((int)item.GetPurchaseCost() > price);
		}
	}
}
