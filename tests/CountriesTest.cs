using Xunit;

namespace tests
{
	public class CountriesTest
	{
		[Fact]
		public void ConfirmingAChangedCruisePlanStoresTheNewStops()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			Assert.Equal(new[] { 0, 1 }, (int[])app.cruisePlan_);
			// At sea, just before 04:50 of April.
			app.save_.ints[45] = 0;
			app.save_.ints[1] = 3;
			app.save_.ints[2] = 0;
			app.save_.ints[3] = 69000;
			game.Until("クルーズプランの変更", 20);
			// The second stop: its explanation, then the picker from ミナミ down to キタ.
			game.Run("key right\nkey ok\nwait 5\nkey ok\nwait 30\nkey ok\nwait 5\nkey down\nkey ok\nwait 5");
			game.Until("キタを巡る", 5);
			game.Run("key soft2");
			game.Until("よろしいですか", 5);
			game.Run("key ok\nwait 5");
			Assert.Equal(new[] { 0, 2 }, (int[])app.cruisePlan_);
			Assert.Equal(3, (int)app.save_.ints[48]);
		}

		/// <summary>An exam of section 1 by its judge with the two scores, run to the judge's result talk.</summary>
		static void AwaitExamResult(GameRun game, int first, int second)
		{
			dynamic app = game.AppData;
			int judges = (int)game.Static("main.AppData", "CHARA_JUDGEMENTS");
			app.InitExamData(app.characters_[judges + 1], 1);
			app.examScore_[0] = first;
			app.examScore_[1] = second;
			// The result month is April; just before 05:10.
			app.save_.ints[72] = 3;
			app.save_.ints[1] = 3;
			app.save_.ints[2] = 0;
			app.save_.ints[3] = 74000;
			game.Until("私が採点しました", 20);
		}

		[Fact]
		public void AnExamResultIsKeptAsTheSectionsBest()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			AwaitExamResult(game, 300, 100);
			game.Run("wait 100\nkey ok");
			game.Until("一つ星", 100);
			// The total, then the judge's pages, one OK each.
			for (int i = 0; i < 10 && (bool)game.Host.OnScreen("ｸﾙｰｽﾞﾗﾝｷﾝｸﾞ"); i++)
			{
				game.Run("wait 20\nkey ok");
			}
			Assert.Equal(400, (int)app.greatestExamScore_[1]);
			Assert.Equal(2, (int)app.greatestExamRank_[1]);
		}

		[Fact]
		public void ARankAboveTheSectionsBestGivesNoBonusOfTheRanksAlreadyReached()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			// The best is rank 2, whose bonus is one 飾り; 600 points reach rank 3, which has none.
			app.greatestExamRank_[1] = 2;
			AwaitExamResult(game, 300, 300);
			dynamic forms = game.Static("form.FormManager", "GetInstance");
			for (int i = 0; i < 20 && !ReferenceEquals(forms.GetTopForm(), app.frmGame_); i++)
			{
				game.Run("wait 20\nkey ok");
			}
			game.Run("wait 50");
			Assert.Equal(3, (int)app.greatestExamRank_[1]);
			Assert.Equal(0, (int)app.itemData_[0].stock_);
		}
	}
}
