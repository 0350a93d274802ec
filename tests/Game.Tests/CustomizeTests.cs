/*
 * Drives the game through HostRun with scripted commands and checks the text of its dumps for the
 * customize shop: buying with enough or too little money, gifts won on a stage, the new-item
 * badge, and locked or worn items. Saves builds the prefs file's JSON from key and value pairs,
 * and Shop puts the steps that open the shop from the map before a test's own commands. Two tests
 * run twice in one folder, so the second run starts from what the first left there. Outputs split
 * on "> dump" keep the text before the first dump at index 0, so index 1 holds the first dump.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class CustomizeTests
	{
		// The shop opened from the map; its rows are the "none" row, then the tab's items by order.
		static readonly string[] ToShop = { "wait 6", "press MainMenuWindow.OnPressMapButton", "wait 4", "press MapStagesWindow.OnPressCustomizeButton", "wait 1" };
		/// <summary>
		/// Cap picks the shop row that the asserts below identify as the cap (sprite
		/// customize_cap_01, price 30, Id 2).
		/// </summary>
		const string Cap = "press GUICustomizeItem#3.OnPressButton", Buy = "press MainCustomizeWindowV2.OnPressBuyButton";

		/// <summary>Saves (a key, then its JSON with ' for ") as the prefs file holds them.</summary>
		static string Saves(params string[] pairs)
		{
			var saves = new System.Collections.Generic.List<string>();
			// Each value becomes an escaped JSON string: Saves("K", "{'Money': 50}") gives {"K":
			// "{\"Money\": 50}"}. Arguments must come in pairs, since an odd count makes pairs[i +
			// 1] throw IndexOutOfRangeException.
			for (int i = 0; i < pairs.Length; i += 2) saves.Add("\"" + pairs[i] + "\": \"" + pairs[i + 1].Replace("'", "\\\"") + "\"");
			return "{" + string.Join(", ", saves) + "}";
		}

		/// <summary>
		/// Copies the commands after ToShop into a new array, so ToShop itself is never changed.
		/// </summary>
		static string[] Shop(params string[] commands) { return ToShop.Concat(commands).ToArray(); }

		[Fact]
		public void BuyingTakesThePriceAndOkWearsTheItemsOnTheGamerAfterARestart()
		{
			// 50 coins less the cap's 30 leaves the 20 shown as "0020", and the glasses' 20 brings
			// it to the "Money: 0" checked after the restart.
			string folder = HostRun.NewFolder(Saves("GAMER_MONEY_DATA", "{'Money': 50}"));
			// The cap by Buy; the glasses by the popup that leaving their tab unbought offers.
			string output = HostRun.RunIn(folder, Shop(Cap, "dump", Buy, "wait 1", "dump",
				"press MainCustomizeWindowV2.OnPressCustomizeEyeButton", "wait 1", "press GUICustomizeItem#2.OnPressButton",
				"press MainCustomizeWindowV2.OnPressCustomizeHeadButton", "wait 1", "dump", "press CommonPopupWindow.OnPressOkButton", "wait 1",
				"press MainCustomizeWindowV2.OnPressOkButton", "wait 1"));

			Assert.Contains("hatIcon: sprite customize_cap_01", output);
			Assert.Contains("priceLabel: \"30\"", output);
			Assert.Contains("Customize bought: Id = 2", output);
			// The money label is padded to four digits; the cap already sits on the dummy's hat
			// slot after buying.
			Assert.Contains("moneyValueLabel: \"0020\"\n  dummyIcon: sprite \n  hatIcon: sprite customize_cap_01\n  faceIcon: sprite \n  handIcon: sprite \n  unlockedBackgroundIcon", output);
			Assert.Contains("title: \"Buy item\"\n  buyItemName: \"Glasses\"", output);
			Assert.Contains("Customize bought: Id = 3", output);

			// Continue loads a stage, whose log shows each bought item attached to its point on
			// the gamer.
			string restarted = HostRun.RunIn(folder, "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 10", "dump");
			Assert.Contains("Money: 0", restarted);
			Assert.Contains("attached for entity with id = 2 and path = Prefabs/Customize/Cap01 for point = hat_GO", restarted);
			Assert.Contains("attached for entity with id = 3 and path = Prefabs/Customize/Glasses01 for point = hand_GO", restarted);
		}

		[Fact]
		public void WithoutMoneyEnoughBuyLeavesTheShopForAPopupOfTheShortageWhoseButtonsReopenIt()
		{
			// 29 coins is one short of the cap's 30, which gives the popup's "1 more coins".
			string output = HostRun.RunWithPrefs(Saves("GAMER_MONEY_DATA", "{'Money': 29}"), Shop(Cap, Buy, "wait 1", "dump",
				"press CommonPopupWindow.OnPressSingleButton", "wait 1", "dump", Cap, Buy, "wait 1", "press CommonPopupWindow.OnPressCloseButton", "wait 1", "dump"));

			Assert.Contains("Window CommonPopupWindow\n  title: \"Not enough coins\"\n  description: \"You need 1 more coins for Cap.\"", output);
			Assert.DoesNotContain("Customize bought", output);
			// dumps[1] is the shortage popup, dumps[2] follows the single button, and dumps[3]
			// follows the close button on a second shortage popup.
			string[] dumps = output.Split("> dump");
			Assert.DoesNotContain("Window MainCustomizeWindowV2", dumps[1]);
			Assert.Contains("Window MainCustomizeWindowV2", dumps[2]);
			Assert.DoesNotContain("Window CommonPopupWindow", dumps[2]);
			Assert.Contains("Window MainCustomizeWindowV2", dumps[3]);
			Assert.Contains("moneyValueLabel: \"0029\"", dumps[3]);
		}

		[Fact]
		public void GiftsWonOnAStageAreWornInTheResultAndWaitOpenedInTheShopWithTheirBadgeAfterARestart()
		{
			// Stage 3, the last opened and the last tutorial (the first two passed), holds the hat's and the bow tie's gifts beside its toy.
			string folder = HostRun.NewFolder(Saves("GAMER_MAPS_DATA", "{'stageHolders': {'1001': {'StageId': 1001, 'IsCompleted': true, 'IsOpened': true},"
				+ " '1002': {'StageId': 1002, 'IsCompleted': true, 'IsOpened': true}, '1003': {'StageId': 1003, 'IsOpened': true}}}",
				"GAMER_SETTINGS_DATA", "{'Language': 'en_US', 'TutorialsPassed': [1001, 1002]}"));
			// The last command is "dump" after Play, so the last dump, taken once the map is
			// shown, holds the map's state.
			string output = HostRun.RunIn(folder, "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 18", "mouse down 512 583", "mouse up 512 583",
				"touch CentralPoint Yummy01(Clone)#1", "touch CentralPoint Yummy01(Clone)#2", "touch CentralPoint Yummy01(Clone)#3",
				"touch CentralPoint Toy02(Clone)", "touch CentralPoint Gift01(Clone)", "touch CentralPoint Gift02(Clone)", "touch CentralPoint Basket01(Clone)", "wait 4", "dump",
				"press StageResultWindow.OnPressPlayButton", "wait 6", "dump");

			Assert.Contains("Customize opened as reward: id = 1,", output);
			Assert.Contains("Customize opened as reward: id = 4,", output);
			Assert.Contains("customizeSubDescription: \"Find it in the shop.\"\n  dummyIcon: sprite \n"
				+ "  hatIcon: sprite customize_hat_01\n  faceIcon: sprite customize_bow_01\n", output);
			// Cutting from the last dump keeps the map checks from matching the result window's
			// earlier dump.
			string map = output.Substring(output.LastIndexOf("> dump"));
			Assert.Contains("State: MAP", map);
			Assert.Contains("customizeNotifyIcon", map);

			// The shop opens on the first new item, worn on the dummy and owned; the other tab keeps its badge.
			string restarted = HostRun.RunIn(folder, "wait 6", "dump", "press MainMenuWindow.OnPressCustomizeButton", "wait 1", "dump");
			Assert.Contains("buttonCustomizeNotifyIcon", restarted);
			Assert.Contains("label: \"[3ec59a]Party hat[-]\"", restarted);
			Assert.Contains("hatIcon: sprite customize_hat_01\n  faceIcon: sprite \n  handIcon: sprite \n  unlockedBackgroundIcon", restarted);
			Assert.Contains("bodyNotifyIcon", restarted);
		}

		[Fact]
		public void ANewItemLightsTheBadgeOnTheHudAndPauseUntilTheShopShowsIt()
		{
			// On stage 2001: a tutorial's pause turns the Customize button off.
			string output = HostRun.RunWithPrefs(Saves("GAMER_CUSTOMIZE_DATA", "{'customizes': {'3': {'Id': 3, 'IsOpened': true, 'IsNeedToShowNotify': true}}}",
				"GAMER_MAPS_DATA", HostRun.PastTheTutorialsMaps), "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 18", "mouse down 512 583", "mouse up 512 583",
				"press StageScoreWindowV2.OnPressPauseButton", "wait 1", "dump", "press StagePauseWindow.OnPressCustomizeButton", "wait 1", "dump", "wait 3", "dump",
				"press MainCustomizeWindowV2.OnPressCloseButton", "wait 1", "dump");

			// dumps[1] is the pause, dumps[2] the shop just opened, dumps[3] the shop three
			// seconds later, dumps[4] after closing it.
			string[] dumps = output.Split("> dump");
			Assert.Contains("customizeNotifyIcon", dumps[1]);
			Assert.Contains("buttonCustomizeNotifyIcon", dumps[1]);
			Assert.Contains("label: \"[3ec59a]Glasses[-]\"", dumps[2]);
			Assert.Contains("handIcon: sprite customize_glasses_01", dumps[2]);
			Assert.Contains("priceLabel: \"20\"", dumps[2]);
			// Opening the shop on the new item clears every badge, and they stay cleared after the
			// shop closes.
			Assert.DoesNotContain("NotifyIcon", dumps[2] + dumps[4]);
			// Play stays stopped while the shop is open over the pause: the jumping gamer holds still.
			Assert.Equal(Regex.Match(dumps[2], "Gamer: .*").Value, Regex.Match(dumps[3], "Gamer: .*").Value);
		}

		[Fact]
		public void OnlyGiftsStartLockedAnOpenedGiftIsLockedAgainUntilWonAndABoughtItemStaysWorn()
		{
			// The party hat is opened but not bought, while the glasses are bought and set as the
			// current eye item, so they start worn.
			string output = HostRun.RunWithPrefs(Saves("GAMER_CUSTOMIZE_DATA", "{'customizes': {'1': {'Id': 1, 'IsOpened': true},"
				+ " '3': {'Id': 3, 'IsOpened': true, 'IsBought': true}}, 'currentCustomize': {'EYE': 3}}"),
				Shop("dump", "press MainCustomizeWindowV2.OnPressCustomizeEyeButton", "wait 1", "dump"));

			string[] dumps = output.Split("> dump");
			// The opened but unbought party hat carries the same colour tag and locked icon as the
			// cap, which was never opened.
			Assert.Contains("label: \"[174233]Party hat[-]\"\n  lockedIcon: sprite \n  label: \"[174233]Cap[-]\"\n  titleLabel", dumps[1]);
			Assert.Contains("handIcon: sprite customize_glasses_01", dumps[1]);
			Assert.Contains("label: \"[3ec59a]Glasses[-]\"\n  usedIcon", dumps[2]);
			Assert.Contains("unlockedBackgroundIcon", dumps[2]);
			// A bought item shows no price in its tab.
			Assert.DoesNotContain("priceLabel", dumps[2]);
		}
	}
}
