/*
 * Runs the game from boot, with default or given prefs, and checks the log: the preloader and
 * loading states, the menu and its link buttons, quitting through the exit popup, the first-launch
 * and session-count statistics, and that a state change asked for during another change's fade is
 * ignored.
 */
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootLoadsTheMenuAndExitQuitsThroughThePopup()
		{
			// Presses the three link buttons and Exit, dumps the popup, then confirms; the last
			// dump comes after the quit.
			string output = HostRun.Run("wait 6", "dump", "press MainMenuWindow.OnPressFacebookButton",
				"press MainMenuWindow.OnPressTwitterButton", "press MainMenuWindow.OnPressVellerexButton",
				"press MainMenuWindow.OnPressExitButton", "dump",
				"press CommonPopupWindow.OnPressOkButton", "wait 1", "dump");

			Assert.Contains("globalState = PRELOADER", output);
			Assert.Contains("globalState = LOADING", output);
			Assert.Contains("Text loadingText: Loading... 5%", output);
			Assert.Contains("Text loadingText: Loading complete", output);
			Assert.Contains("State: MENU", output);
			Assert.Contains("buttonContinueLabel: \"Continue\"", output);
			Assert.Contains("moneyLabel: \"0000\"", output);
			Assert.Contains("description: \"Check genuine failed\"", output);
			Assert.Contains("OpenURL: https://example.com/facebook", output);
			Assert.Contains("OpenURL: https://example.com/twitter", output);
			Assert.Contains("OpenURL: https://example.com/", output);
			Assert.Contains("description: \"Do you want to quit the game?\"", output);
			Assert.EndsWith("Application quit", output.TrimEnd());
			// The run ended on the popup's OK: the last dump never ran.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "Window CommonPopupWindow\n  title: \"Exit\""));
		}

		[Fact]
		public void OnlyALaunchWithoutASavedStatisticIsTheFirstAndSessionsAddUp()
		{
			string first = HostRun.Run("wait 6", "quit");
			Assert.Contains("First launch stats", first);
			Assert.Contains("Sessions count=1,", first);

			// Saved statistics with four sessions and seven jumps: this launch adds one session
			// and keeps the jump total.
			string saves = "{\"GAMER_STATISTIC_DATA\": \"{\\\"SessionsCount\\\": 4, \\\"TotalJumpCount\\\": 7}\"}";
			string later = HostRun.RunWithPrefs(saves, "wait 6", "quit");
			Assert.DoesNotContain("First launch stats", later);
			Assert.Contains("Sessions count=5, Sessions time in seconds=", later);
			Assert.Contains("Jumps=7,", later);
		}

		[Fact]
		public void AStateChangeAskedDuringAFadeIsDropped()
		{
			// Continue is pressed 0.2 s after Map, while the map transition is still running, so
			// only the map state is reached.
			string output = HostRun.Run("wait 6", "press MainMenuWindow.OnPressMapButton", "wait 0.2",
				"press MainMenuWindow.OnPressContinueButton", "wait 4", "dump");

			Assert.Contains("State: MAP", output);
			Assert.DoesNotContain("GlobalStateStage.ActivateState", output);
		}
	}
}
