using Xunit;

namespace Game.Tests
{
	public class MapTests
	{
		const string ToMap = "press MainMenuWindow.OnPressMapButton";

		[Fact]
		public void MapShowsTheChapterMarkersAndTheBriefingOfAnOpenedStage()
		{
			// Markers are made in the data's order: the first GUIMapMarkerObject is stage 3, the third stage 1.
			string output = HostRun.Run("wait 6", ToMap, "wait 4", "dump",
				"press GUIMapMarkerObject#3.OnPress", "wait 1", "dump",
				"press MapBriefingWindow.OnPressCloseButton", "wait 1", "press MapStagesWindow.OnPressExitButton", "wait 4", "dump");

			Assert.Contains("State: MAP", output);
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_available\n  label: \"1\"", output);
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_unavailable\n  label: \"2\"", output);
			Assert.Contains("MapMarkerBonus(Clone): sprite map_stage_icon_unavailable", output);
			Assert.Contains("labelStage: \"Stage 01\"", output);
			Assert.Contains("rightGoalSprite: sprite usable_toy_01", output);
			Assert.Contains("attemptsLabel: \"x3\"", output);
			Assert.Contains("labelBestScore: \"Best score: 0\"", output);
			Assert.Contains("GlobalStateMenu.StateActivated from MAP", output);
		}

		[Fact]
		public void LockedMarkersOpenNothingAndABonusMarkerChecksTheStars()
		{
			string locked = HostRun.Run("wait 6", ToMap, "wait 4", "press GUIMapMarkerObject#1.OnPress", "wait 1", "dump");
			Assert.Contains("Can't load stage 1-1003. Stage unavailable to gamer", locked);
			Assert.DoesNotContain("Window MapBriefingWindow", locked);

			// Stages 1 to 3 done with one star in all: the bonus stage is open but needs three, and tutorials' stars don't count.
			string saves = "{\"GAMER_MAPS_DATA\": \"{\\\"stageHolders\\\": {"
				+ "\\\"1001\\\": {\\\"StageId\\\": 1001, \\\"IsCompleted\\\": true, \\\"IsOpened\\\": true, \\\"BestStars\\\": 1},"
				+ "\\\"1002\\\": {\\\"StageId\\\": 1002, \\\"IsCompleted\\\": true, \\\"IsOpened\\\": true},"
				+ "\\\"1003\\\": {\\\"StageId\\\": 1003, \\\"IsCompleted\\\": true, \\\"IsOpened\\\": true},"
				+ "\\\"1004\\\": {\\\"StageId\\\": 1004, \\\"IsOpened\\\": true}}}\"}";
			string bonus = HostRun.RunWithPrefs(saves, "wait 6", ToMap, "wait 4", "press GUIMapMarkerBonusObject.OnPress", "wait 1", "dump");
			Assert.Contains("label: \"0/3\"", bonus);
			Assert.Contains("title: \"Not enough stars\"", bonus);
			Assert.Contains("description: \"You need 3 more stars.\"", bonus);
			Assert.DoesNotContain("Window MapBriefingWindow", bonus);
		}
	}
}
