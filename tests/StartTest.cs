/*
 * A fresh run reaches the title, where ハイスコア must show.
 */
using Xunit;

namespace tests
{
	public class StartTest
	{
		[Fact]
		public void BootsToTheTitleMenu()
		{
			GameRun game = new GameRun();
			Assert.True(game.Host.OnScreen("ハイスコア"));
		}
	}
}
