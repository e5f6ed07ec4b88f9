using Xunit;

namespace tests
{
	/// <summary>Investments and VIP guests.</summary>
	public class InvestTest
	{
		[Fact]
		public void AnIndustryPlanRaisesItsCountryWhenItFinishes()
		{
			GameRun game = GameRun.NewGame();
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

		[Fact]
		public void AnInvitedGuestStaysLeavesAndThePlanEndsWithItsScript()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			// A cabin (客室, first of category 1) on the cursor's cell.
			game.Run("key soft2\nwait 5\nkey ok\nuntil 決めましょう 200\nkey ok\nwait 5\nkey right\nkey right\nkey ok");
			game.Until("もできます。", 200);
			game.Run("key ok\nwait 5\nkey ok\nwait 5\nkey soft2\nwait 5");
			// The VIP plan is offered (as month 2's search offers it); menu -> 投資 -> 招待 -> はい.
			app.SetFindInvest(2, false);
			game.Run("key soft2\nwait 5\nkey down\nkey ok\nwait 5\nkey down\nkey down\nkey ok\nwait 5\nkey ok\nwait 5\nkey ok");
			// The guide-room mode waits for the player's cabin as long as the player takes.
			game.Until("部屋を選んで", 20);
			game.Run("wait 200\nkey ok\nwait 5");
			Assert.Equal(2, (int)app.investData_[2].state_);
			// Month 2: the relocation hint, a new country; the guest arrives at 10:00, stays the
			// month and leaves through the reception door, unsatisfied: the failure talk.
			game.Run("key soft2\nwait 5\nkey soft2\nwait 5\nkey soft2");
			game.Until("移設ができる", 3000);
			game.Run("wait 60\nkey ok\nuntil 取り替え 100\nwait 60\nkey ok");
			game.Until("紹介して貰う", 3000);
			game.Run("key ok\nuntil 紹介してもらいました 100\nwait 30\nkey ok");
			game.Until("到着しました", 3000);
			game.Run("wait 30\nkey ok");
			game.Until("また来ます", 5000);
			Assert.Equal(1, (int)app.investData_[2].state_);
		}
	}
}
