using Xunit;

namespace tests
{
	/// <summary>Investments and VIP guests (issue 18).</summary>
	public class InvestTest
	{
		/// <summary>A new game through the intro talk, back on the play screen.</summary>
		static GameRun NewGame()
		{
			GameRun game = new GameRun();
			game.Run("key ok\ntype テスト\nkey ok");
			game.Until("ようこそ");
			game.Run("key ok\nwait 20\nkey ok\nwait 20\nkey ok\nwait 5");
			return game;
		}

		[Fact]
		public void AnIndustryPlanRaisesItsCountryWhenItFinishes()
		{
			GameRun game = NewGame();
			dynamic app = game.AppData;
			// Investing opens as event 245 leaves it: bit 4 of save ints[6].
			app.save_.ints[6] |= 4;
			dynamic country = app.countryData_[1];
			int finance = country.finance_;
			long money = app.save_.lngs[0];
			int cost = country.GetFinanceIndustryCost();
			// Menu -> 投資 -> 金融 -> its plan -> the second open country (ミナミ) -> はい.
			game.Run("key soft2\nwait 5\nkey down\nkey ok\nwait 5\nkey ok\nwait 5\nkey ok\nwait 5\nkey down\nkey ok\nwait 5\nkey ok\nwait 5");
			Assert.Equal(money - cost, (long)app.save_.lngs[0]);
			Assert.Equal(1, (int)app.save_.ints[59]);
			game.Run("key soft2\nwait 5");
			// After the plan's day the finish script opens the result window (43); the gain is added
			// when it closes.
			game.Until("『金融』が完了", 3000);
			game.Run("wait 250\nkey ok\nwait 5");
			Assert.True((int)country.finance_ > finance);
		}
	}
}
