using Xunit;

namespace tests
{
	/// <summary>The ship: building, demolishing and relocating facilities, the facility window, the voyage.</summary>
	public class WorldTest
	{
		/// <summary>Menu -> 建築 (its first-use hint) -> keys to the entry -> OK: place mode, through its hint.</summary>
		static void EnterBuildMode(GameRun game, string keys)
		{
			game.Run("key soft2\nwait 5\nkey ok\nuntil 決めましょう 200\nkey ok\nwait 5\n" + keys + "key ok");
			game.Until("もできます。", 200);
			game.Run("key ok\nwait 5");
		}

		[Fact]
		public void BuildingAFacilityPaysItsPriceAndItStandsWhenConstructionEnds()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			long money = app.save_.lngs[0];
			// 花壇 is the third entry of category 0 (below じゅうたん); the cursor starts on cell (12,10) of deck 3.
			EnterBuildMode(game, "key down\n");
			game.Run("key ok\nwait 5");
			dynamic model = app.chipModels_[76];
			Assert.Equal(money - (int)model.price_, (long)app.save_.lngs[0]);
			dynamic chip = app.maps_[0].deck_[3].mapchips_[10][12];
			Assert.True((bool)chip.IsConstructing());
			game.Run("key soft2\nwait " + ((int)model.buildWait_ + 5));
			dynamic building = chip.GetBuilding();
			Assert.Equal(76, (int)building.model_.id_);
			Assert.False((bool)chip.IsConstructing());
		}

		[Fact]
		public void RemovingARangeOfCarpetPaysEachTilesRemovalCost()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			dynamic carpet = app.chipModels_[21];
			long money = app.save_.lngs[0];
			// じゅうたん (first of category 0), through its hint; OK starts the range, OK three cells on lays it.
			game.Run("key soft2\nwait 5\nkey ok\nuntil 決めましょう 200\nkey ok\nwait 5\nkey ok");
			game.Until("伸ばせます。", 300);
			game.Run("key ok\nwait 5\nkey ok\nwait 5\nkey right\nkey right\nkey right\nkey ok\nwait 5\nkey soft2\nwait 5");
			long laid = app.save_.lngs[0];
			long tiles = (money - laid) / (int)carpet.price_;
			Assert.True(tiles > 0);
			// Menu -> 建築 -> 撤去: the cursor is on the carpet; OK starts the range, OK three cells back removes it.
			game.Run("key soft2\nwait 5\nkey ok\nwait 5\nkey right\nkey ok\nwait 30\nkey ok\nwait 5\nkey left\nkey left\nkey left\nkey ok\nwait 5");
			Assert.Equal(laid - tiles * (int)carpet.removal_, (long)app.save_.lngs[0]);
		}

		[Fact]
		public void RenamingAFacilityThroughItsWindowChangesItsName()
		{
			GameRun game = GameRun.NewGame();
			EnterBuildMode(game, "key down\n");
			game.Run("key ok\nwait 5\nkey soft2\nwait 40");
			// OK on the finished 花壇 opens its window; the left soft key (名前) opens the text panel.
			game.Run("key ok\nwait 5\ntype 花畑\nkey soft1\nwait 5");
			Assert.True(game.Host.OnScreen("花畑"));
			Assert.Equal("花畑", (string)game.AppData.maps_[0].deck_[3].mapchips_[10][12].GetBuilding().name_);
		}

		[Fact]
		public void AfterAPortCallWithBoardingAPassengerIsAboardAndAFacilityHasEarned()
		{
			GameRun game = GameRun.NewGame();
			dynamic app = game.AppData;
			// A cabin (客室, first of category 1) on the cursor's cell, then a 喫茶店 (second) four cells further along.
			EnterBuildMode(game, "key right\nkey right\n");
			game.Run("key ok\nwait 5\nkey soft2\nwait 5");
			game.Run("key soft2\nwait 5\nkey ok\nwait 5\nkey right\nkey right\nkey right\nkey ok\nwait 5\n"
				+ string.Concat(System.Linq.Enumerable.Repeat("key left\n", 32)) + "key ok\nwait 5\nkey soft2");
			dynamic cafe = app.maps_[0].modelTable_[129].FirstElement();
			// The passengers of the start port board while the ship is docked; it leaves at 16:00 and they use the ship.
			for (int i = 0; i < 60 && (int)cafe.thisMonthProfit_ == 0; i++)
			{
				game.Run("wait 25");
			}
			Assert.True((int)app.maps_[0].humans_[1].Size() > 0);
			Assert.True((int)cafe.thisMonthProfit_ > 0);
		}

		[Fact]
		public void PassengersBookedAtTheTourOfficeComeBackWithTheExcursionResult()
		{
			GameRun game = GameRun.NewGame();
			// A cabin, then the tour office (ツアー窓口, sixth of category 1) four cells further along.
			EnterBuildMode(game, "key right\nkey right\n");
			game.Run("key ok\nwait 5\nkey soft2\nwait 5");
			game.Run("key soft2\nwait 5\nkey ok\nwait 5\nkey right\nkey right\nkey down\nkey down\nkey right\nkey ok\nwait 5\n"
				+ string.Concat(System.Linq.Enumerable.Repeat("key left\n", 32)) + "key ok\nwait 5");
			Assert.Equal(1, (int)game.AppData.maps_[0].modelTable_[143].Size());
			// Through the night at sea to the next port; windows the voyage opens on the way are closed with OK.
			dynamic forms = game.Static("form.FormManager", "GetInstance");
			for (int i = 0; i < 300 && !game.Host.OnScreen("観光結果"); i++)
			{
				game.Run(ReferenceEquals(forms.GetTopForm(), game.AppData.frmGame_) ? "wait 20" : "key ok\nwait 20");
			}
			Assert.True(game.Host.OnScreen("観光客が帰って来ました"));
		}
	}
}
