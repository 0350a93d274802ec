/*
 * Checks the stage pause window, the menu settings window and the desktop resolution settings by
 * running HostRun scripts and reading the dumps they print. Dumps splits the output at each ">
 * dump" and drops the text before the first one, so dumps[i] holds what the (i+1)th dump printed,
 * up to the next dump or the end of the log. ToStage and the Pause, Cancel, Settings and Window
 * strings are shared script pieces. Some tests launch twice in one folder to check that the first
 * launch's settings are read back.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class SettingsTests
	{
		// Stage 2001, the first plain stage, from HostRun.PastTheTutorials's saves: a tutorial's pause turns off some buttons.
		static readonly string[] ToStage = HostRun.ToPlainStage;
		const string Pause = "press StageScoreWindowV2.OnPressPauseButton", Cancel = "press StagePauseWindow.OnPressCancelButton";
		/// <summary>
		/// Window ends in a dot and is completed by a method name, plus an optional argument, as in
		/// Window + "OnPressQualityLowButton true".
		/// </summary>
		const string Settings = "press MainMenuWindow.OnPressSettingsButton", Window = "press MainSettingsWindow.";

		/// <summary>What each dump printed, in order.</summary>
		static string[] Dumps(string output) { return output.Split("> dump").Skip(1).ToArray(); }

		[Fact]
		public void PauseHoldsTheJumpUntilCancelAndKeepsTheBodyFrozenBeforeIt()
		{
			// The script pauses and cancels once, jumps, pauses 0.3 s into the jump and dumps
			// twice two seconds apart, cancels and dumps 0.3 s later, then cancels and pauses
			// again at the same moment before dumping, and finally leaves for the map.
			string[] dumps = Dumps(HostRun.RunWithPrefs(HostRun.PastTheTutorials, ToStage.Concat(new[] { Pause, "wait 2", Cancel, "wait 2", "mouse down 512 583", "mouse up 512 583",
				"wait 0.3", Pause, "dump", "wait 2", "dump", Cancel, "wait 0.3", "dump", Pause, "wait 1", Cancel, Pause, "wait 1", "dump",
				"press StagePauseWindow.OnPressMapButton", "wait 5", "dump" }).ToArray()));

			// Takes the Gamer line from each of the first three dumps; Value is empty if a dump
			// has no such line.
			var gamer = dumps.Take(3).Select(d => Regex.Match(d, "Gamer: .*").Value).ToList();
			Assert.Contains("title: \"Pause\"", dumps[0]);
			Assert.Contains("stageNumberLabel: \"Stage 1\"", dumps[0]);
			// Paused before the jump, the body stayed whole.
			Assert.Equal("Gamer: JUMP at screen (512.0, 560.0), body 50x50", gamer[0]);
			// Two seconds of pause left the position and the body unchanged.
			Assert.Equal(gamer[0], gamer[1]);
			// Cancel closed the pause window.
			Assert.DoesNotContain("Window StagePauseWindow", dumps[2]);
			// The jump then carried on: 0.3 s of play moved the gamer from y 560 to 492.5, a
			// change of 67.5.
			Assert.Contains("Gamer: JUMP at screen (512.0, 492.5)", gamer[2]);
			// Paused again as the cancel's hide plays, the pause stays shown.
			Assert.Contains("Window StagePauseWindow", dumps[3]);
			// The pause's map button leads to the map state.
			Assert.Contains("State: MAP", dumps[4]);
		}

		[Fact]
		public void PauseExitAsksAndDecliningReopensRetryRestartsAndSettingsApplyQualityAtOnce()
		{
			// The script pauses and dumps, asks to exit and declines, retries and confirms, sets
			// low quality from the pause's settings, then exits to the menu and confirms.
			string output = HostRun.RunWithPrefs(HostRun.PastTheTutorials, ToStage.Concat(new[] { Pause, "wait 1", "dump", "press StagePauseWindow.OnPressExitButton", "wait 1", "dump",
				"press CommonPopupWindow.OnPressCancelButton", "wait 1", "dump", "press StagePauseWindow.OnPressRetryButton", "wait 1",
				"press CommonPopupWindow.OnPressOkButton", "wait 2", Pause, "press StagePauseWindow.OnPressSettingsButton", "wait 1",
				Window + "OnPressQualityLowButton true", Window + "OnPressOkButton", "wait 1", "dump",
				Pause, "press StagePauseWindow.OnPressExitButton", "wait 1", "press CommonPopupWindow.OnPressOkButton", "wait 5", "dump" }).ToArray());

			string[] dumps = Dumps(output);
			// Some items are open from the start, so no button is off.
			Assert.DoesNotContain("buttonCustomize: disabled", dumps[0]);
			Assert.DoesNotContain("buttonMap: disabled", dumps[0]);
			Assert.DoesNotContain("buttonExit: disabled", dumps[0]);
			// The exit question takes the pause window's place while it is open.
			Assert.Contains("title: \"Exit to menu\"", dumps[1]);
			Assert.DoesNotContain("Window StagePauseWindow", dumps[1]);
			// Declining the exit brings the pause window back.
			Assert.Contains("Window StagePauseWindow", dumps[2]);
			Assert.Contains("Stage retried", output);
			// Low quality set from the pause takes effect in the running stage's background layers
			// at once, with no restart.
			Assert.Contains("Background: paralax00, paralax01, paralax02, ambient\n", dumps[3]);
			Assert.Contains("State: MENU", dumps[4]);
		}

		[Fact]
		public void OnATutorialStageThePauseTurnsOffMapCustomizeAndExit()
		{
			// Stage 1003, a tutorial, is the last opened one.
			string saves = "{\"GAMER_MAPS_DATA\": \"{\\\"stageHolders\\\": {"
				+ "\\\"1001\\\": {\\\"StageId\\\": 1001, \\\"IsCompleted\\\": true, \\\"IsOpened\\\": true},"
				+ "\\\"1002\\\": {\\\"StageId\\\": 1002, \\\"IsCompleted\\\": true, \\\"IsOpened\\\": true},"
				+ "\\\"1003\\\": {\\\"StageId\\\": 1003, \\\"IsOpened\\\": true}}}\"}";
			// Continue opens 1003, the last opened stage, and the pause window is dumped one
			// second later.
			string output = HostRun.RunWithPrefs(saves, "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 10", Pause, "wait 1", "dump");

			Assert.Contains("stageNumberLabel: \"Tutorial 3\"", output);
			// On a tutorial stage, the map, customize and exit buttons are all turned off.
			Assert.Contains("buttonMap: disabled", output);
			Assert.Contains("buttonCustomize: disabled", output);
			Assert.Contains("buttonExit: disabled", output);
		}

		[Fact]
		public void SettingsChangedInTheMenuAreSavedAndShownAfterARestartInTheNewLanguage()
		{
			// Both launches use this one new folder, so the second launch reads what the first one
			// saved.
			string folder = HostRun.NewFolder();
			// Turns music and sound off, sets the volumes to 0.3 and 0.6, picks low quality and
			// the next language, and dumps before and after OK.
			string[] first = Dumps(HostRun.RunIn(folder, "wait 6", Settings, "wait 1", Window + "OnPressMusicOffButton true",
				Window + "OnPressSoundOffButton true", Window + "OnSlideSoundVolume 0.3", Window + "OnSlideMusicVolume 0.6",
				Window + "OnPressQualityLowButton true", Window + "OnLanguageScrollRight", "dump", Window + "OnPressOkButton", "wait 1", "dump"));

			Assert.Contains("Window MainSettingsWindow\n", first[0]);
			// The window's summary line shows the pending values before OK is pressed.
			Assert.Contains("sound off 0.3, music off 0.6", first[0]);
			Assert.Contains("languageLabel: \"Русский\"", first[0]);
			// OK applies the language to the menu at once and closes the window.
			Assert.Contains("buttonContinueLabel: \"Продолжить\"", first[1]);
			Assert.DoesNotContain("Window MainSettingsWindow", first[1]);

			// Restart: dump the menu, then the settings window, then a stage reached through Close
			// and Continue.
			string[] restarted = Dumps(HostRun.RunIn(folder, "wait 6", "dump", Settings, "wait 1", "dump", Window + "OnPressCloseButton",
				"press MainMenuWindow.OnPressContinueButton", "wait 10", "dump"));
			Assert.Contains("sound off 0.3, music off 0.6", restarted[0]);
			Assert.Contains("buttonSettingsLabel: \"Настройки\"", restarted[0]);
			Assert.Contains("musicOffToggle: toggle True", restarted[1]);
			Assert.Contains("qualityLowToggle: toggle True", restarted[1]);
			Assert.Contains("languageLabel: \"Русский\"", restarted[1]);
			// Low quality is still in effect in a stage after the restart.
			Assert.Contains("Background: paralax00, paralax01, paralax02, ambient\n", restarted[2]);
		}

		[Fact]
		public void RevertAndCloseRestoreTheStoredSettingsAndALanguageWithoutATableShowsEnglish()
		{
			// Changes sound and language, reverts, changes the music volume and closes, then steps
			// the language left again and confirms.
			string output = HostRun.Run("wait 6", Settings, "wait 1", Window + "OnPressSoundOffButton true", Window + "OnSlideSoundVolume 0.2",
				Window + "OnLanguageScrollLeft", "dump", Window + "OnPressRevertButton", "dump", Window + "OnSlideMusicVolume 0.4",
				Window + "OnPressCloseButton", "wait 1", "dump", Settings, "wait 1", Window + "OnLanguageScrollLeft", Window + "OnPressOkButton", "wait 1", "dump");

			string[] dumps = Dumps(output);
			// Left of the first language is the last one.
			Assert.Contains("sound off 0.2, music on 1", dumps[0]);
			Assert.Contains("languageLabel: \"ไทย\"", dumps[0]);
			// Revert restores the stored values: sound on at 1 and English.
			Assert.Contains("sound on 1, music on 1", dumps[1]);
			Assert.Contains("soundOnToggle: toggle True", dumps[1]);
			Assert.Contains("languageLabel: \"English\"", dumps[1]);
			// Close also discards the music volume of 0.4 that was never saved.
			Assert.Contains("sound on 1, music on 1", dumps[2]);
			Assert.DoesNotContain("Window MainSettingsWindow", dumps[2]);
			// The language picked with OK has no string table, so the log reports the fallback and
			// the menu shows English.
			Assert.Contains("no strings for th_TH, using en_US", output);
			Assert.Contains("buttonContinueLabel: \"Continue\"", dumps[3]);
		}

		[Fact]
		public void ADesktopPlayerPicksTheResolutionAndFullscreenAndOkAppliesThem()
		{
			// PC is the prefix for the desktop settings window, which adds resolution and
			// fullscreen controls.
			const string PC = "press MainSettingsWindowPC.";
			// Steps the resolution list left twice and turns fullscreen off, dumping before and
			// after, then presses OK.
			string output = HostRun.RunDesktop("wait 6", Settings, "wait 1", "dump", PC + "OnResolutionScrollLeft", PC + "OnResolutionScrollLeft",
				PC + "OnPressFullscreenButton false", "dump", PC + "OnPressOkButton", "wait 1", "dump");

			string[] dumps = Dumps(output);
			// The largest resolution for the 4:3 screen is the default.
			Assert.Contains("Screen: 1400x1050 fullscreen", dumps[0]);
			Assert.Contains("resolutionLabel: \"1400 x 1050\"", dumps[0]);
			Assert.Contains("fullscreenToggle: toggle True", dumps[0]);
			// Two steps left from 1400 x 1050 land on 1024 x 768.
			Assert.Contains("resolutionLabel: \"1024 x 768\"", dumps[1]);
			// OK passes both choices to the screen controller in a single call.
			Assert.Contains("ScreenController.SetResolution: width=1024, height=768, fullscreen=False", output);
			Assert.Contains("Screen: 1024x768 windowed", dumps[2]);
			Assert.DoesNotContain("Window MainSettingsWindowPC", dumps[2]);
		}
	}
}
