/*
 * Checks that stage 1 loads and its opening dialogue can be tapped through or skipped, reaching
 * the stage either from the map's briefing or from Continue. AssertStageActive holds the checks
 * both paths share: stage 1-1001's objects, its starting score and lives, the first dialogue line
 * and the ACTIVE status.
 */
using Xunit;

namespace Game.Tests
{
	public class StageTests
	{
		static void AssertStageActive(string output)
		{
			Assert.Contains("Warning: Loading stage 1-1001", output);
			Assert.Contains("Stage objects: Yummy01(Clone), Yummy01(Clone), Yummy01(Clone), Yummy01(Clone), Toy01(Clone), Gift01(Clone), Basket01(Clone), Basket01(Clone)", output);
			Assert.Contains("bottomLabelScore: \"Score: 0\"", output);
			Assert.Contains("leftAttemptsLabel: \"Lives: 2\"", output);
			Assert.Contains("toyProgressBar: sprite", output);
			Assert.Contains("phraseLabel: \"[ffcc00]Panda:[-] [ffffff]Have you seen my teddy bear?[-]\"", output);
			Assert.Contains("StageController.SetStatus newStatus=ACTIVE", output);
			// Stage 1 is the first tutorial.
			Assert.Contains("label: \"Tutorial 1\"", output);
		}

		[Fact]
		public void PlayFromTheBriefingLoadsTheStageAndTapsThroughTheDialogue()
		{
			// Marker #4 opens stage 1's briefing; each tap moves the dialogue on, and the friend's
			// line shows up in a later dump.
			string output = HostRun.Run("wait 6", "press MainMenuWindow.OnPressMapButton", "wait 4",
				"press GUIMapMarkerObject#4.OnPress", "wait 1", "press MapBriefingWindow.OnPressPlayButton", "wait 10", "dump",
				"press StageDialogueWindow.OnPressTapButton", "wait 1", "dump",
				"press StageDialogueWindow.OnPressTapButton", "wait 1",
				"press StageDialogueWindow.OnPressTapButton", "wait 0.5", "dump");

			AssertStageActive(output);
			Assert.Contains("phraseLabel: \"[ffcc00]Friend:[-] [ffffff]It fell down near the basket.[-]\"", output);
		}

		[Fact]
		public void ContinueLoadsTheLastOpenedStageAndSkipEndsTheDialogue()
		{
			string output = HostRun.Run("wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 10", "dump",
				"press StageDialogueWindow.OnPressSkipButton", "wait 0.5", "dump");

			AssertStageActive(output);
			// Skip ends the dialogue before the friend's line is ever shown.
			Assert.DoesNotContain("Friend:", output);
		}
	}
}
