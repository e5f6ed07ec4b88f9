using System.Text.RegularExpressions;
using Xunit;

namespace tests
{
	public class EventsTest
	{
		/// <summary>The sum of the numbers in the screen's strings that match pattern.</summary>
		static long PointsOnScreen(GameRun game, string pattern)
		{
			long sum = 0;
			foreach ((string text, int x, int y) s in game.Host.Screen())
			{
				if (s.text != null && Regex.IsMatch(s.text, pattern)) sum += long.Parse(Regex.Replace(s.text, "[^0-9]", ""));
			}
			return sum;
		}

		[Fact]
		public void EndOfYear15StoresTheClearInTheSystemSave()
		{
			GameRun game = GameRun.NewGame();
			// The last day of year 15, just before midnight; the game's own clock rolls on.
			dynamic save = game.AppData.save_;
			save.ints[0] = 15;
			save.ints[1] = 2;
			save.ints[2] = 3;
			save.ints[3] = 86400 - 300;
			game.Until("15年の", 20);
			game.Run("wait 20\nkey ok\nwait 20\nkey ok");
			game.Until("小計", 200);
			long points = PointsOnScreen(game, "^小計");
			game.Run("wait 5\nkey ok");
			game.Until("P !!", 200);
			// The total is the subtotal and the rows of the second page (6-9).
			points += PointsOnScreen(game, "^[0-9,]+P$");
			game.Run("wait 5\nkey ok");
			game.Until("ハイスコア更新", 20);

			// The next start reads the clear back from the system save.
			dynamic app = new GameRun(game.SaveDir).AppData;
			Assert.Equal(1, (int)app.sysSave_.ints[11]);
			Assert.True((long)app.sysSave_.lngs[0] > 0);
			Assert.Equal(points, (long)app.sysSave_.lngs[0]);
			Assert.Equal((long)app.sysSave_.lngs[0], (long)app.clearPoints_[0]);
			Assert.NotEmpty((byte[])app.sysSave_.bins[2]);
		}
	}
}
