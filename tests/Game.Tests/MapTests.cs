/*
 * Each test starts the built host through HostRun, scripts presses on the main menu and the map,
 * and checks the printed dumps and log lines. The first test runs with fresh prefs, where only
 * stage 1 is open. The second also runs with LastStageOpen saves, which give every earlier stage
 * one star. Each script presses ToMap and then waits 4 seconds before the markers are pressed or
 * dumped.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class MapTests
	{
		const string ToMap = "press MainMenuWindow.OnPressMapButton";

		[Fact]
		public void MapShowsTheChapterMarkersAndTheBriefingOfAnOpenedStage()
		{
			// Markers are made in the data's order: the first GUIMapMarkerObject is stage 4, the fourth stage 1.
			string output = HostRun.Run("wait 6", ToMap, "wait 4", "dump",
				"press GUIMapMarkerObject#4.OnPress", "wait 1", "dump",
				"press MapBriefingWindow.OnPressCloseButton", "wait 1", "press MapStagesWindow.OnPressExitButton", "wait 4", "dump");

			// The first dump comes on the map with fresh prefs, so only the marker labelled "1"
			// shows the available icon.
			Assert.Contains("State: MAP", output);
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_available\n  label: \"1\"", output);
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_unavailable\n  label: \"2\"", output);
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_unavailable\n  label: \"4\"", output);
			// These lines come from the second dump, taken after pressing marker #4, which is
			// stage 1.
			Assert.Contains("labelStage: \"Stage 01\"", output);
			Assert.Contains("rightGoalSprite: sprite usable_toy_01", output);
			Assert.Contains("attemptsLabel: \"x3\"", output);
			Assert.Contains("labelBestScore: \"Best score: 0\"", output);
			// Closing the briefing and exiting the stages window leaves the MAP state, which logs
			// this line.
			Assert.Contains("GlobalStateMenu.StateActivated from MAP", output);
		}

		[Fact]
		public void LockedMarkersOpenNothingAndABonusMarkerChecksTheStars()
		{
			string locked = HostRun.Run("wait 6", ToMap, "wait 4", "press GUIMapMarkerObject#1.OnPress", "wait 1", "dump");
			// Marker #1 is stage 4, still locked with fresh prefs, so the press logs a refusal and
			// opens no briefing.
			Assert.Contains("Can't load stage 1-1004. Stage unavailable to gamer", locked);
			Assert.DoesNotContain("Window MapBriefingWindow", locked);

			// Every stage before chapter 2's bonus done with one star: the bonus is open but needs three, and tutorials' stars don't count.
			string bonus = HostRun.RunWithPrefs(HostRun.LastStageOpen(id => 1), "wait 6", ToMap, "wait 4", "press GUIMapMarkerBonusObject.OnPress", "wait 1", "dump");
			// The "1 more" below is the three stars needed minus the 2 counted in this label.
			Assert.Contains("label: \"2/3\"", bonus);
			Assert.Contains("title: \"Not enough stars\"", bonus);
			Assert.Contains("description: \"You need 1 more stars.\"", bonus);
			Assert.DoesNotContain("Window MapBriefingWindow", bonus);
		}
	}
}
