/*
 * Checks the tutorial flow and developer tools: the first-launch tutorial offer, the three
 * tutorial stages chained through Play, the closing credits, the cheats panel, the review prompt,
 * and how TutorialController picks the next tutorial. Most tests run HostRun scripts and search
 * the output, using After (imported with HostRun's static members) to look only past a given
 * command, and Prefs to read the saved prefs text, where the inner JSON's quotes appear escaped.
 * The last test instead sets TutorialController's private static instance and its tutorials list
 * through Set, and places fresh GamerSettings on GamerController.gamer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	public class TutorialsTests
	{
		// On a first launch the tutorial offer shows for a moment before the licence check's popup takes its place.
		const string AtTheOffer = "wait 1.6";

		/// <summary>The gui command: press the cheats panel's LABEL, or type TEXT in the field after it.</summary>
		static string Gui(string label, string text = null) { return "gui \"" + label + "\"" + (text == null ? "" : " \"" + text + "\""); }

		[Fact]
		public void DecliningTheOfferOpensTheTutorialsWithThreeStarsSavedAndStage4AndTheMenuButtonLoadsOne()
		{
			string folder = HostRun.NewFolder();
			// Declines the offer shown in the first dump, opens and dumps the map, uses Continue
			// and exits that stage through the pause, then presses the menu's Tutorial 3 button.
			string output = HostRun.RunIn(folder, AtTheOffer, "dump", "press CommonPopupWindow.OnPressCancelButton", "wait 1",
				"press MainMenuWindow.OnPressMapButton", "wait 4", "dump", "press MapStagesWindow.OnPressExitButton", "wait 4",
				"press MainMenuWindow.OnPressContinueButton", "wait 10", "press StageScoreWindowV2.OnPressPauseButton", "wait 1",
				"press StagePauseWindow.OnPressExitButton", "wait 1", "press CommonPopupWindow.OnPressOkButton", "wait 4",
				"press MainMenuWindow.OnPressTutorial3Button", "wait 10");

			Assert.Contains("title: \"Tutorial\"\n  description: \"Do you want to play the tutorial?\"", output);
			// The three tutorials' markers, each with its three stars, and stage 4 opened after them.
			AssertTutorialsDoneAndStage4Open(After(output, "dump"));
			// With the tutorials done, Continue goes on to stage 4.
			Assert.Contains("Loading stage 1-1004", After(output, "press MainMenuWindow.OnPressContinueButton"));
			Assert.Contains("Customize opened as reward: id = 4, gameDesign name = , reason = (not passed tutorial = 1003)", output);
			// Declining saves all three tutorials as passed in the gamer settings.
			Assert.Contains("\\\"IsTutorialPassed\\\":true,\\\"TutorialsPassed\\\":[1001,1002,1003]", Prefs(folder));
			// Declining also saves stage 1003 as completed and opened, so the map marks it done.
			Assert.Contains("\\\"1003\\\":{\\\"StageId\\\":1003,\\\"IsCompleted\\\":true,\\\"IsOpened\\\":true", Prefs(folder));
			// The menu's Tutorial 3 button still loads that tutorial after all of them are passed.
			Assert.Contains("Loading stage 1-1003", After(output, "press MainMenuWindow.OnPressTutorial3Button"));
		}

		[Fact]
		public void AcceptingLoadsTheFirstTutorialWhosePlayLoadsTheNextOnTheSpotWithOneGamerAndBackgroundAndTheChainOpensStage4()
		{
			// Accepts the offer and wins each tutorial in turn, pressing Play on each result; the
			// first is won on the second basket, and the others use HostRun's Yummy(n) touches.
			// The map is dumped at the end.
			string output = HostRun.Run(AtTheOffer, "press CommonPopupWindow.OnPressOkButton", "wait 10", "press StageDialogueWindow.OnPressSkipButton", "wait 8",
				"mouse down 512 583", "mouse up 512 583", "touch CentralPoint Yummy01(Clone)#1", "touch CentralPoint Yummy01(Clone)#2",
				"touch CentralPoint Yummy01(Clone)#3", "touch CentralPoint Yummy01(Clone)#4", "touch CentralPoint Toy01(Clone)",
				"touch CentralPoint Gift01(Clone)", "touch CentralPoint Basket01(Clone)#2", "wait 4",
				"press StageResultWindow.OnPressPlayButton", "wait 2.5", "dump", "dump Gamer", "dump Background01(Clone)", "wait 8",
				"mouse down 512 583", "mouse up 512 583", Yummy(1), Yummy(2), Yummy(3), "touch CentralPoint Toy01(Clone)", "touch CentralPoint Basket01(Clone)",
				"wait 4", "press StageResultWindow.OnPressPlayButton", "wait 10", "mouse down 512 583", "mouse up 512 583", Yummy(1), Yummy(2), Yummy(3),
				"touch CentralPoint Toy02(Clone)", "touch CentralPoint Gift01(Clone)", "touch CentralPoint Gift02(Clone)", "touch CentralPoint Basket01(Clone)",
				"wait 4", "press StageResultWindow.OnPressPlayButton", "wait 5", "dump", "press MapStagesWindow.OnPressExitButton", "wait 4",
				"press MainMenuWindow.OnPressContinueButton", "wait 10");

			Assert.Contains("Loading stage 1-1001", output);
			Assert.Contains("Stage completed: Id = 1001", output);
			// Takes the text from the first Play on a result up to the next jump: what Play loaded
			// for tutorial 2, together with the two object dumps.
			int play = output.IndexOf("> press StageResultWindow.OnPressPlayButton");
			// IndexOf starts searching at play, so the substring stops just before the first mouse
			// down that follows it.
			string next = output.Substring(play, output.IndexOf("> mouse down", play) - play);
			// Play went straight to the next tutorial without entering the map state.
			Assert.DoesNotContain("GlobalStateMap", next);
			Assert.Contains("State: STAGE", next);
			Assert.Contains("Stage objects: Yummy01(Clone), Yummy01(Clone), Yummy01(Clone), Toy01(Clone), Basket01(Clone)\n", next);
			Assert.Contains("bottomLabelScore: \"Score: 0\"\n  leftAttemptsLabel: \"Lives: 2\"", next);
			Assert.Contains("label: \"Tutorial 2\"", next);
			// Loading the next tutorial in place left exactly one gamer and one background object.
			Assert.Single(Regex.Matches(next, "Object Gamer:"));
			Assert.Single(Regex.Matches(next, "Object Background01\\(Clone\\):"));
			// The chain won by Play: the map shows the tutorials done and stage 4 open, which Continue loads.
			Assert.Contains("Stage completed: Id = 1003", output);
			AssertTutorialsDoneAndStage4Open(After(output, "dump"));
			Assert.Contains("Loading stage 1-1004", After(output, "press MainMenuWindow.OnPressContinueButton"));
		}

		static void AssertTutorialsDoneAndStage4Open(string map)
		{
			// Counts available markers with three star lines before their label, one for each
			// tutorial; a marker with fewer star lines does not match.
			Assert.Equal(3, Regex.Matches(map, "MapMarker\\(Clone\\): sprite map_stage_icon_available\n  star1: sprite \n  star2: sprite \n  star3: sprite \n  label").Count);
			// Stage 4's marker is available and has no star lines before its label.
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_available\n  label: \"4\"", map);
		}

		[Fact]
		public void TheLastStageWonWithEveryStageDoneRollsTheCreditsByPriorityThenTheLogoThenTheMenu()
		{
			// Continue loads the open last stage and the script wins it; Play then starts the
			// credits, and 44 rounds of a half-second wait and a dump sample them over 22 seconds.
			string output = HostRun.RunWithPrefs(LastStageOpen(id => 3), new[] { "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 16", "mouse down 512 583", "mouse up 512 583",
				"touch CentralPoint Yummy01(Clone)#1", "touch CentralPoint Yummy01(Clone)#2", "touch CentralPoint Yummy01(Clone)#3", "touch CentralPoint Basket01(Clone)",
				"wait 4", "press StageResultWindow.OnPressPlayButton" }.Concat(Enumerable.Repeat(new[] { "wait 0.5", "dump" }, 44).SelectMany(c => c)).ToArray());

			// The credits part of the log, from the credits state's activation on.
			string titers = output.Substring(output.IndexOf("GlobalStateTiters.StateActivated"));
			// Shown by descending priority, not in the data's order.
			Assert.Equal(new[] { "Game design", "Programming", "Special thanks" },
				Regex.Matches(titers, "  label: \"([^\"]*)\"").Select(m => m.Groups[1].Value).Distinct());
			// A credit entry's name and custom lines follow directly after its title.
			Assert.Contains("label: \"Programming\"\n  nameLabel: \"The programming team\"\n  customLabel: \"Game code and tools\"\n", output);
			// Fading in, then out from 1 down.
			Assert.Contains("label: \"Programming\", alpha 0.44", output);
			Assert.Contains("label: \"Programming\", alpha 0.56", output);
			// No dump shows an alpha starting with a digit from 1 to 9, so every sampled alpha is
			// below 1, such as 0.44.
			Assert.DoesNotMatch("alpha [1-9]", output);
			Assert.Contains("logo: texture, alpha 0.44", output);
			Assert.Contains("logo: texture, alpha 0.56", output);
			// After the logo, the menu state is entered from the credits state.
			Assert.Contains("GlobalStateMenu.StateActivated from TITERS", output);
			Assert.Contains("Window MainMenuWindow", After(output, "dump"));
		}

		[Fact]
		public void TheCheatsPanelSetsTheMoneyAndTheStarsOfAStageRangeSavedAndIgnoresPressesOnceHidden()
		{
			string folder = HostRun.NewFolder();
			string output = HostRun.RunIn(folder, "wait 6", "key I", Gui("money", "500"), Gui("Set Resources"),
				Gui("from", "2"), Gui("to", "4"), Gui("stars", "2"), Gui("Open Half Progress"),
				Gui("switch to Reset"), Gui("from", "3"), Gui("to", "3"), Gui("Reset Half Progress"), "key I", Gui("Reset Progress"),
				"dump", "press MainMenuWindow.OnPressMapButton", "wait 4", "dump");

			Assert.Contains("moneyLabel: \"0500\"", output);
			// Stages 2 to 4 of chapter 1 done with two stars each, then stage 3 alone reset; the progress reset came after the panel was hidden.
			string map = After(output, "dump");
			// Stage 1's marker stays available and shows no stars.
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_available\n  label: \"1\"", map);
			// Stage 3 was reset, so its marker is unavailable.
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_unavailable\n  label: \"3\"", map);
			// Exactly two markers show two star lines before their label: stages 2 and 4.
			Assert.Equal(2, Regex.Matches(map, "MapMarker\\(Clone\\): sprite map_stage_icon_available\n  star1: sprite \n  star2: sprite \n  label").Count);

			// Restart in the same folder: the money and the stage stars were saved.
			string restarted = HostRun.RunIn(folder, "wait 6", "press MainMenuWindow.OnPressMapButton", "wait 4", "dump");
			Assert.Contains("Money: 500\n", restarted);
			// Chapter 2 opens on the restart: its bonus counts stage 4's two stars, not the tutorials'.
			Assert.Contains("lockedLabel: \"2/3\"", restarted);
		}

		[Fact]
		public void TheReviewPromptOfF2LogsEachAnswerAndOnlyReviewOrNeverAskClearTheRequest()
		{
			string folder = HostRun.NewFolder();
			// First launch: F2 opens the review prompt and Later answers it.
			string later = HostRun.RunIn(folder, "wait 6", "key F2", "dump", "press MapReviewAppWindow.OnPressAskLaterButton", "wait 1", "dump");
			Assert.Contains("Window MapReviewAppWindow\n  titleLabel: \"Do you like the game? Rate it!\"\n  reviewButtonLabel: \"Rate\"\n"
				+ "  askLaterButtonLabel: \"Later\"\n  neverAskButtonLabel: \"Never ask\"", later);
			Assert.Contains("Store review: AskLater", later);
			// The dump after answering shows the prompt closed.
			Assert.DoesNotContain("MapReviewAppWindow", After(later, "dump"));
			// Clearing the request would have saved it.
			Assert.DoesNotContain("\\\"IsReviewAppRequired\\\":false", Prefs(folder));

			// Second launch: Never ask, then F2 again and Rate, then F1, after which stage 2-2001
			// is loaded.
			string never = HostRun.RunIn(folder, "wait 6", "key F2", "press MapReviewAppWindow.OnPressNeverAskButton", "wait 1",
				"key F2", "press MapReviewAppWindow.OnPressReviewButton", "wait 1", "key F1", "wait 10");
			Assert.Contains("Store review: NeverAsk", never);
			// Rate opens the store link, and the answer is logged on the very next line.
			Assert.Contains("OpenURL: https://example.com/download/ios\nFlurry: LogEvent Store review {Store review=ReviewApp}", never);
			// After Never ask and Rate, the saved prefs hold the request as cleared.
			Assert.Contains("\\\"IsReviewAppRequired\\\":false", Prefs(folder));
			Assert.Contains("Loading stage 2-2001", never);
		}

		/// <summary>
		/// Sets a non-public field by reflection: when the target is a Type, a static field of that
		/// type is set with no instance; any other target has its own instance field set. The field
		/// must exist under that name.
		/// </summary>
		static void Set(object target, string field, object value)
		{
			(target as System.Type ?? target.GetType()).GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic).SetValue(target is System.Type ? null : target, value);
		}

		[Fact]
		public void TheNextTutorialIsTheFirstNotPassedInTheConfiguredOrderAndAllPassedEndsThem()
		{
			// This controller becomes the static instance, so the static TutorialController calls
			// below act on it.
			var controller = new TutorialController();
			Set(typeof(TutorialController), "instance", controller);
			// The configured order is 1003 then 1001, so 1003 comes first even though its id is
			// larger.
			Set(controller, "tutorials", new List<long> { 1003, 1001 });
			var settings = new GamerSettings();
			// The gamer gets fresh, empty settings, so no tutorial starts out passed.
			typeof(Gamer).GetProperty("GamerSettings").SetValue(GamerController.gamer, settings);

			Assert.Equal(1003, TutorialController.GetNextTutorial());
			Assert.True(TutorialController.IsTutorialStage(1001));
			Assert.False(TutorialController.IsTutorialStage(1002));
			TutorialController.AddTutorialPassed(1003);
			// Adding the same id twice still stores it only once.
			TutorialController.AddTutorialPassed(1003);
			Assert.Equal(new long[] { 1003 }, settings.TutorialsPassed);
			Assert.Equal(1001, TutorialController.GetNextTutorial());
			// CheckNotPassedTutorials stays false while 1001 is not passed and turns true once
			// both are.
			Assert.False(controller.CheckNotPassedTutorials());
			TutorialController.AddTutorialPassed(1001);
			// Both listed tutorials are passed, so there is no next tutorial.
			Assert.False(TutorialController.HasNextTutorial);
			Assert.True(controller.CheckNotPassedTutorials());
		}
	}
}
