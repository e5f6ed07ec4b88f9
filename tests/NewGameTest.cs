using Xunit;

namespace tests
{
	/// <summary>A new game, the play screen's clock, save and continue.</summary>
	public class NewGameTest
	{
		[Fact]
		public void ANewGameReachesThePlayScreenWithTheTypedName()
		{
			GameRun game = new GameRun();
			game.Run("key ok\ntype 太郎\nkey ok\nwait 5");
			dynamic app = game.AppData;
			Assert.Equal("太郎", (string)app.save_.strs[0]);
			Assert.Same(app.frmGame_, game.Static("form.FormManager", "GetInstance").GetForm(0));
			Assert.True(game.Host.OnScreen("1年1月"));
		}

		[Fact]
		public void ABannedNameStartsNoGame()
		{
			GameRun game = new GameRun();
			game.Run("key ok\ntype ばか船\nkey ok\nwait 5");
			Assert.True(game.Host.OnScreen("不可使用禁用词"));
			Assert.Null(game.AppData.save_);
		}

		[Fact]
		public void TimePassesAndTheMonthsEndRollsTheDateAndAutosaves()
		{
			GameRun game = GameRun.NewGame("太郎");
			dynamic app = game.AppData;
			int time = (int)app.GetTime();
			game.Run("wait 10");
			Assert.Equal(time + 10 * 100 / 4, (int)app.GetTime());
			// Each step adds 100 to ints[3]; 86400 of it is one week (ints[2]), and four weeks are a month.
			int steps = (4 - (int)app.save_.ints[2]) * 86400 / 100 - (int)app.save_.ints[3] / 100;
			game.Run("wait " + (steps + 2));
			Assert.Equal(1, (int)app.save_.ints[1]);
			Assert.Equal(0, (int)app.save_.ints[2]);
			Assert.NotEqual(-1, (int)app.sysSave_.ints[8]);
		}

		[Fact]
		public void ASavedGameContinuesWithItsMoneyDateAndFacility()
		{
			GameRun game = GameRun.NewGame("太郎");
			// Menu -> 建築 -> 花壇 (below じゅうたん), through the hint, built on the cursor's cell, then the save soft key.
			game.Run("key soft2\nwait 5\nkey ok\nuntil 決めましょう 200\nkey ok\nwait 5\nkey down\nkey ok");
			game.Until("もできます。", 200);
			game.Run("key ok\nwait 5\nkey ok\nwait 5\nkey soft2\nwait 5\nkey soft2\nwait 5\nkey soft1");
			game.Until("ゲームセーブ完了", 100);
			dynamic app = game.AppData;
			long money = app.save_.lngs[0];
			int[] date = { app.save_.ints[0], app.save_.ints[1], app.save_.ints[2], app.save_.ints[3] };

			GameRun next = new GameRun(game.SaveDir);
			// The slot's save row -> 続きから.
			next.Run("key ok\nwait 5\nkey down\nkey ok\nwait 5\nkey ok");
			dynamic loaded = next.AppData;
			Assert.Same(loaded.frmGame_, next.Static("form.FormManager", "GetInstance").GetForm(0));
			Assert.Equal(money, (long)loaded.save_.lngs[0]);
			Assert.Equal(date, new int[] { loaded.save_.ints[0], loaded.save_.ints[1], loaded.save_.ints[2], loaded.save_.ints[3] });
			Assert.Equal(76, (int)loaded.maps_[0].deck_[3].mapchips_[10][12].GetBuilding().model_.id_);
		}
	}
}
