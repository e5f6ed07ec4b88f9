using Xunit;

namespace tests
{
	/// <summary>The play screen: deck view.</summary>
	public class PlayScreenTest
	{
		[Fact]
		public void OkThatLeavesTheDeckViewDoesNotAlsoOpenTheFacilityUnderTheCursor()
		{
			GameRun game = GameRun.NewGame();
			// A 花壇 on the cursor's cell, finished; then the deck key (階層) and OK.
			game.Run("key soft2\nwait 5\nkey ok\nuntil 決めましょう 200\nkey ok\nwait 5\nkey down\nkey ok");
			game.Until("もできます。", 200);
			game.Run("key ok\nwait 5\nkey ok\nwait 5\nkey soft2\nwait 40\nkey soft1\nwait 5");
			dynamic form = game.AppData.frmGame_;
			Assert.Equal(6, (int)form.state_);
			game.Run("key ok\nwait 5");
			Assert.Equal(0, (int)form.state_);
			Assert.True(ReferenceEquals(game.Static("form.FormManager", "GetInstance").GetTopForm(), form));
		}
	}
}
