/*
 * Drives the game through the host's key, tap and wait script and checks what each menu path
 * leaves on screen or in the game's state. Persistence is checked by starting a second run on the
 * same save folder. The debug form is checked by switching a static flag inside that run's own
 * load context.
 */
using System;
using System.Linq;
using System.Runtime.Loader;
using Xunit;

namespace tests
{
	/// <summary>The menus and their windows, settings and the manual, quit and the debug form.</summary>
	public class MenusTest
	{
		[Fact]
		public void ChoosingAMainMenuEntryOpensItsWindow()
		{
			GameRun game = GameRun.NewGame();
			game.Run("key soft2\nwait 5\nkey down\nkey ok\nwait 5");
			Assert.True(game.Host.OnScreen("外国の一覧"));
		}

		[Fact]
		public void TouchingAMenuRowChoosesIt()
		{
			GameRun game = GameRun.NewGame();
			// The main menu opens at (5, 25) with rows 25 high: row 1 is 外国.
			game.Run("key soft2\nwait 5\ntap 40 65\nwait 5");
			Assert.True(game.Host.OnScreen("外国の一覧"));
		}

		[Fact]
		public void MusicVolumeZeroIsKeptInTheSystemSave()
		{
			GameRun game = GameRun.NewGame();
			// System (the last entry) -> settings -> the BGM row, from 3 down to 0, back.
			game.Run("key soft2\nwait 5\nkey up\nkey ok\nwait 5\nkey down\nkey ok\nwait 5\nkey down\nkey down\nkey down\nkey left\nkey left\nkey left\nkey soft2\nwait 5");
			// A new run on the same folder starts with fresh statics, so it can only see the zero
			// if it was written to the save on disk.
			Assert.Equal(0, (int)new GameRun(game.SaveDir).AppData.sysSave_.ints[3]);
		}

		[Fact]
		public void OkTurnsTheManualPage()
		{
			GameRun game = GameRun.NewGame();
			game.Run("key soft2\nwait 5\nkey up\nkey ok\nwait 5\nkey down\nkey down\nkey ok\nwait 5\nkey ok\nwait 5");
			Assert.True(game.Host.OnScreen("遊び方 2/2"));
		}

		[Fact]
		public void QuitFromTheTitleEndsTheGameLoop()
		{
			GameRun game = new GameRun();
			game.Run("key soft2\nwait 5");
			Assert.True(game.Host.OnScreen("ゲームを終了します"));
			game.Run("key ok\nwait 5");
			Assert.True((bool)game.Host.Ended);
		}

		[Fact]
		public void DebugFormEditsTheMoney()
		{
			GameRun game = GameRun.NewGame();
			// Each run loads its own copy of the game's assemblies. A Config taken from any other
			// context is a separate type, and the running game never reads its flag.
			Type config = AssemblyLoadContext.GetLoadContext(((object)game.Host).GetType().Assembly).Assemblies
				.Select(a => a.GetType("bririlin.common.cfg.Config")).First(t => t != null);
			config.GetField("DEBUG").SetValue(null, true);
			game.Run("key 0\nwait 5");
			long money = game.AppData.save_.lngs[0];
			game.Run("key right\nwait 5");
			Assert.Equal(money + 100000, (long)game.AppData.save_.lngs[0]);
		}
	}
}
