using System.Linq;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	public class AchievementsTests
	{
		const string Down = "mouse down 512 583", Up = "mouse up 512 583", Basket = "touch CentralPoint Basket01(Clone)#2";

		static string[] Play(params string[] commands) { return HostRun.ToStage.Concat(commands).ToArray(); }

		/// <summary>What each dump printed, in order.</summary>
		static string[] Dumps(string output) { return output.Split("> dump").Skip(1).Select(d => d.Split("\n> ")[0]).ToArray(); }

		static string Toast(string name, string progress) { return "Window TooltipAchievementsWindow\n  nameLabel: \"" + name + "\"\n  progressLabel: \"" + progress + "\""; }

		static string Opened(int id) { return "Achievement opened: achId = " + id + ","; }

		[Fact]
		public void AnAchievementReachedInPlayPaysItsPrizeShowsTheToastAndStaysCompletedAfterARestart()
		{
			string folder = HostRun.NewFolder();
			string[] dumps = Dumps(HostRun.RunIn(folder, Play(Down, Up, "wait 0.6", "dump", Basket, "wait 3", Down, Up, "wait 0.6", "dump", "wait 2", Yummy(1), "dump")));

			// Half of two jumps shows the toast; the second completes it.
			Assert.Contains(Toast("Jumper", "1/2"), dumps[0]);
			Assert.Contains("Money: 0", dumps[0]);
			Assert.Contains(Toast("Jumper", "2/2"), dumps[1]);
			// 20 for the first bonus basket, 100 for two jumps.
			Assert.Contains("Money: 120", dumps[1]);
			// A candy, a quarter of Sweet tooth, crosses none of its parts: no toast.
			Assert.DoesNotContain("TooltipAchievementsWindow", dumps[2]);

			string restarted = HostRun.RunIn(folder, "wait 6", "press MainMenuWindow.OnPressAchievementsButton", "dump");
			// 120 in prizes and 1 for the candy.
			Assert.Contains("moneyLabel: \"0121\"", restarted);
			Assert.Contains("achievementCup: sprite achievement_cup_01\n  backgroundSelected: sprite \n  completedLabel: \"Completed\"\n  nameLabel: \"Jumper\"\n  descriptionLabel: \"Jump 2 times.\"", restarted);
			Assert.Contains("progressLabel: \"1/4\"\n  nameLabel: \"Sweet tooth\"", restarted);
		}

		[Fact]
		public void TheAchievementsWindowPagesRoundAndCloses()
		{
			string[] dumps = Dumps(HostRun.Run("wait 6", "press MainMenuWindow.OnPressAchievementsButton", "dump",
				"press MainAchievementsWindow.OnPressRightScroll", "dump", "press MainAchievementsWindow.OnPressRightScroll", "dump",
				"press MainAchievementsWindow.OnPressLeftScroll", "dump", "press MainAchievementsWindow.OnPressCloseButton", "wait 1", "dump"));

			// Eight enabled achievements on pages of six; the disabled one is not listed.
			Assert.Contains("nameLabel: \"Jumper\"", dumps[0]);
			Assert.Contains("nameLabel: \"First chapter\"", dumps[0]);
			Assert.DoesNotContain("Second chapter", dumps[0]);
			Assert.Contains("nameLabel: \"Second chapter\"", dumps[1]);
			Assert.Contains("progressLabel: \"0/3\"\n  nameLabel: \"Star collector\"\n  descriptionLabel: \"Complete every stage with 3 stars.\"", dumps[1]);
			Assert.DoesNotContain("Jumper", dumps[1]);
			Assert.Equal(dumps[0], dumps[2]);
			Assert.Equal(dumps[1], dumps[3]);
			Assert.All(dumps, d => Assert.DoesNotContain("First jump", d));
			Assert.DoesNotContain("MainAchievementsWindow", dumps[4]);
		}

		[Fact]
		public void TheCollectionsWindowCountsAToyFoundOnACompletedStage()
		{
			// Stage 2001, the first plain stage: Play goes to the map.
			string output = HostRun.RunWithPrefs(HostRun.PastTheTutorials, "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 18",
				Down, Up, Yummy(1), Yummy(2), Yummy(3), Yummy(4), "touch CentralPoint Toy01(Clone)", Basket, "wait 4",
				"press StageResultWindow.OnPressPlayButton", "wait 6", "press MapStagesWindow.OnPressExitButton", "wait 4",
				"press MainMenuWindow.OnPressCollectionsButton", "wait 1", "dump");
			string window = output.Substring(output.LastIndexOf("Window MainCollectionsWindow"));

			// The teddy bear is in stages 1001, 1002 and 2001; the car, in stage 1003, is still locked; the key is hidden.
			Assert.Contains("title: \"Collections\"\n  leftScroll: disabled\n  rightScroll: disabled\n  backgroundOpened: sprite \n  itemSprite: sprite usable_toy_01\n  nameLabel: \"Teddy bear\"\n"
				+ "  descriptionLabel: \"A soft toy hidden on the stage.\"\n  countDoneLabel: \"1/3\"\n"
				+ "  backgroundLocked: sprite \n  nameLabel: \"Not found yet\"\n  descriptionLabel: \"Find this toy on the stages.\"\n  countLabel: \"0/1\"", window);
			Assert.DoesNotContain("Golden key", window);
		}

		[Fact]
		public void LifetimeCountersFromTheSaveCompleteEachTypeAtItsTargetButNotADisabledOne()
		{
			// A later launch with the tutorials passed (else they are opened as skipped and Continue loads the third).
			string saves = "{\"GAMER_STATISTIC_DATA\": \"{\\\"TotalJumpCount\\\": 1, \\\"TotalYummies\\\": {\\\"1\\\": 3}, \\\"TotalToys\\\": {\\\"2\\\": 1}}\","
				+ " \"GAMER_SETTINGS_DATA\": \"{\\\"Language\\\": \\\"en_US\\\", \\\"TutorialsPassed\\\": [1001, 1002, 1003]}\"}";
			string output = HostRun.RunWithPrefs(saves, Play(Down, Up, Yummy(1), "touch CentralPoint Toy01(Clone)", Basket, "wait 3", "dump"));

			// Jumps 2/2, candies 4/4, teddy bears 2/2 and the first bonus basket; the disabled first jump pays nothing.
			foreach (int id in new[] { 1, 2, 3, 4 }) Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, Opened(id)));
			Assert.DoesNotContain(Opened(9), output);
			// 220 in prizes, 1 for the candy, 5 for the bear.
			Assert.Contains("Money: 226", output);
		}

		[Fact]
		public void AWonStageCompletesTheChaptersWhoseStagesAreAllDoneButNotAllStarsWithOneStageShort()
		{
			// The bonus stage has two stars, the others three; the last stage is open.
			string output = HostRun.RunWithPrefs(HostRun.LastStageOpen(id => id == 1004 ? 2 : 3), "wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 18",
				Down, Up, Yummy(1), Yummy(2), Yummy(3), "touch CentralPoint Basket01(Clone)", "wait 4", "press StageResultWindow.OnPressPlayButton", "wait 6");

			Assert.Contains("Stage completed: Id = 2002", output);
			Assert.Contains(Opened(6), output);
			Assert.Contains(Opened(7), output);
			Assert.DoesNotContain(Opened(8), output);
		}
	}
}
