/*
 * Each test plays stage 1 through ToStage, or stage 2001 from PastTheTutorials saves through
 * ToPlainStage, by scripting mouse, touch, tilt and wait commands. The tests then parse the
 * printed "Gamer:" lines, audio lines and window dumps. The win test runs twice in one folder, so
 * the second run reads the progress that the first one saved. The last test builds StageGoals
 * directly and checks its star thresholds without a run.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
	public class PlayTests
	{
		/// <summary>
		/// The press point is the gamer's own screen position (512, 583.5 in the first dump), so
		/// Down and Up aim and jump rather than scroll.
		/// </summary>
		const string Down = "mouse down 512 583", Up = "mouse up 512 583", Basket = "touch CentralPoint Basket01(Clone)#2";
		static readonly string[] Jump = { Down, Up };
		/// <summary>
		/// The 3 second wait lets the state go from WAIT_ATTEMPT back to PREPARE before the next
		/// attempt.
		/// </summary>
		static readonly string[] Attempt = { Down, Up, Basket, "wait 3" };

		static string[] Play(params object[] commands) { return Commands(ToStage, commands); }

		// Stage 2001, the first plain stage (stage 1 is a tutorial), from HostRun.PastTheTutorials's saves.
		static string[] PlayPlain(params object[] commands) { return Commands(ToPlainStage, commands); }

		[Fact]
		public void APressOnTheGamerAimsAndJumpsWhileAPressElsewhereScrollsAndTiltPullsSideways()
		{
			// The first press, at (200, 300), misses the gamer and scrolls. Tilt 0.5 is set before
			// the jump so the jump can drift sideways.
			string output = HostRun.Run(Play("dump", "mouse down 200 300", "mouse move 200 500", "wait 0.5", "dump", "mouse up 200 500", "wait 3",
				"tilt 0.5", Down, "mouse move 512 560", Up, "wait 0.5", "dump", "quit"));

			// Invariant culture keeps the parse of "583.5" the same whatever the machine's locale.
			var gamer = Regex.Matches(output, @"Gamer: (\w+) at screen \(([\d.]+), ([\d.]+)\)")
				.Select(m => new { state = m.Groups[1].Value, x = float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), y = float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) }).ToList();
			// Anonymous objects compare equal by their property values, so this checks state, x
			// and y together.
			Assert.Equal(new { state = "PREPARE", x = 512f, y = 583.5f }, gamer[0]);
			// Dragging up moves the camera down, so the gamer shows higher.
			Assert.True(gamer[1].y > gamer[0].y + 20, "scrolled: " + gamer[1]);
			Assert.Contains("Changing jump state from PREPARE to JUMP", output);
			Assert.Equal("JUMP", gamer[2].state);
			// The gamer starts at x = 512, so x > 520 shows that the tilt moved it right during
			// the jump.
			Assert.True(gamer[2].x > 520, "tilted gravity pulls right: " + gamer[2]);
			Assert.Contains("Jumps=1,", output);
		}

		[Fact]
		public void TheSliderScrollsTheCameraFromTheLowestBasketBackToTheTopOnA16x9Screen()
		{
			// The slider is pressed before it is changed, then set to 0 (the lowest basket) and to
			// 1 (the top), with 2 seconds for the camera after each.
			string output = RunOnScreen("1280x720", Play("dump", "press StageScoreWindowV2.OnSliderPressDown", "press StageScoreWindowV2.OnSliderChanged 0", "wait 2", "dump",
				"press StageScoreWindowV2.OnSliderChanged 1", "wait 2", "dump"));

			float[] y = Regex.Matches(output, @"Gamer: \w+ at screen \([\d.]+, ([\d.]+)\)").Select(m => float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
			// At 0 the camera shows the lowest basket, so the gamer shows far higher; at 1 it is back at its top, above y = 0 on this screen.
			Assert.True(y[1] > y[0] + 200, "scrolled down: " + y[1]);
			// Exact equality holds because the slider at 1 returns the camera to where it started.
			Assert.Equal(y[0], y[2]);
		}

		[Fact]
		public void PickupsScoreLightStarsAtTheirThresholdsAndPayACombo()
		{
			// Yummy(n) touches the nth yummy clone by its #n suffix.
			string output = HostRun.Run(Play(Jump, Yummy(1), Yummy(2), Yummy(3), "wait 1", "dump",
				"touch CentralPoint Toy01(Clone)", "touch CentralPoint Gift01(Clone)", "dump"));

			// Stage 1 gives a star at 2, 3 and 4 yummies.
			Assert.Contains("> " + Yummy(1) + "\nAudio: stage_yummy (volume 1)\n> " + Yummy(2) + "\nAudio: stage_yummy (volume 1)\nAudio: stage_star_one (volume 1)\n> "
				+ Yummy(3) + "\nAudio: stage_yummy (volume 1)\nAudio: stage_star_two (volume 1)\n", output);
			Assert.Contains("Audio: stage_combo", output);
			Assert.Contains("label: \"+30 for a x3 combo!\"", output);
			// The score of 60 is the +30 combo on top of 30 from the three yummies.
			Assert.Contains("bottomLabelScore: \"Score: 60\"", output);
			Assert.Contains("Money: 3", output);
			Assert.Contains("Audio: stage_toy", output);
			Assert.Contains("toySprite: sprite usable_toy_01", output);
			Assert.Contains("Audio: stage_gift", output);
			// The money rises from 3 to 8 over the toy and the gift.
			Assert.Contains("Money: 8", output);
		}

		[Fact]
		public void ABasketEndsTheAttemptAndTheBonusBasketPaysDoubleOnce()
		{
			string output = HostRun.Run(Play(Attempt, "dump", Attempt, "dump"));

			Assert.Contains("Changing jump state from JUMP to WAIT_ATTEMPT\nAudio: basket", output);
			Assert.Contains("Changing jump state from WAIT_ATTEMPT to PREPARE", output);
			// The first basket pays 100 as the bonus. The second, no longer the bonus, adds 50,
			// making 150.
			Assert.Contains("bottomLabelScore: \"Score: 100\"\n  leftAttemptsLabel: \"Lives: 1\"", output);
			// The bonus moves to the other basket once used.
			Assert.Contains("bottomLabelScore: \"Score: 150\"\n  leftAttemptsLabel: \"Lives: 0\"", output);
			// Lives reach 0 here, yet no result shows at this point.
			Assert.DoesNotContain("StageResult:", output);
		}

		[Fact]
		public void AWinShowsTheResultAndPlaySavesTheStageAndOpensTheNextOnTheMap()
		{
			// The folder is kept so the run at the end of this test starts from the saves this one
			// writes.
			string folder = HostRun.NewFolder(HostRun.PastTheTutorials);
			string output = HostRun.RunIn(folder, PlayPlain(Jump, Yummy(1), Yummy(2), Yummy(3), Yummy(4),
				"touch CentralPoint Toy01(Clone)", "touch CentralPoint Gift01(Clone)", Basket, "wait 3.2", "dump star3", "wait 0.8", "dump",
				"press StageResultWindow.OnPressPlayButton", "wait 6", "dump"));

			// Attempts Left = 2 because the win came on the first attempt.
			Assert.Contains("StageResult: type = WIN, Attempts Left = 2", output);
			Assert.Contains("Audio: stage_result_window_star_one (volume 1)\nAudio: stage_result_window_star_two (volume 1)\nAudio: stage_result_window_star_three (volume 1)", output);
			// The stars play their clip as they show.
			Assert.Contains("Object star3: at (0.0, 0.0), angle 0, playing StarAnimation\n", output);
			Assert.Contains("titleWin: \"Stage 1 complete!\"", output);
			// 340 played (a x5 combo among it), 150 for three stars, 125 for two unused attempts.
			Assert.Contains("labelScore: \"Score: 615\"", output);
			Assert.Contains("labelBonusScore: \"Bonus: 125\"", output);
			Assert.Contains("collectToySpriteName: \"Teddy bear\"", output);
			Assert.Contains("hatIcon: sprite customize_hat_01", output);
			// After(output, "dump") keeps only the last dump, taken once the Play button has led
			// to the map.
			string map = After(output, "dump");
			Assert.Contains("State: MAP", map);
			// The next stage is chapter 2's bonus, open with the three stars won.
			Assert.Contains("MapMarkerBonus(Clone): sprite map_stage_icon_bonus", map);

			string restarted = HostRun.RunIn(folder, "wait 6", "press MainMenuWindow.OnPressMapButton", "wait 4", "dump",
				"press GUIMapMarkerObject#1.OnPress", "wait 1", "dump");
			// The marker for the stage just won now shows its star label.
			Assert.Contains("star3: sprite \n  label: \"1\"", restarted);
			Assert.Contains("MapMarkerBonus(Clone): sprite map_stage_icon_bonus", restarted);
			Assert.Contains("labelBestScore: \"Best score: 615\"", restarted);
		}

		[Fact]
		public void ALossForAMissingToyShowsItsReasonAndRetryRestartsTheStage()
		{
			string output = HostRun.RunWithPrefs(HostRun.PastTheTutorials, PlayPlain(Attempt, Attempt, Down, Up, Basket, "wait 4", "dump",
				"press StageResultWindow.OnPressRetryButton", "wait 1", "dump"));

			// Three attempts are spent with no toy touched, which gives the LOSE result and
			// Attempts Left = -1.
			Assert.Contains("StageResult: type = LOSE, Attempts Left = -1", output);
			Assert.Contains("titleLose: \"Stage failed\"", output);
			Assert.Contains("loseLabel: \"The toy was not found.\"", output);
			Assert.Contains("Stage retried", output);
			string retried = After(output, "dump");
			Assert.DoesNotContain("Window StageResultWindow", retried);
			// After a retry the stage's objects are listed again, in this order.
			Assert.Contains("Stage objects: Yummy01(Clone), Yummy01(Clone), Yummy01(Clone), Basket01(Clone), Toy02(Clone), Barrier01(Clone), BarrierMovable01(Clone), BarrierRotatable01(Clone), "
				+ "Hinge01(Clone), Portal01(Clone), portalPart_GO(Clone), portalPart_GO(Clone), Trampoline01(Clone), TutorialSign01(Clone), Generator01(Clone), Blinker01(Clone), "
				+ "BarrierMovable01(Clone), BarrierRotatable01(Clone), Basket01(Clone), Yummy01(Clone), Toy01(Clone), Gift01(Clone)", retried);
			Assert.DoesNotContain("Can't setup script", output);
			Assert.Contains("Gamer: PREPARE", retried);
			Assert.Contains("bottomLabelScore: \"Score: 0\"\n  leftAttemptsLabel: \"Lives: 2\"", retried);
			Assert.Contains("label: \"Stage 1: try again\"", retried);
		}

		[Fact]
		public void OutOfAttemptsTheCollectedToyMakesAWinWithTheStarsEarned()
		{
			string output = HostRun.RunWithPrefs(HostRun.PastTheTutorials, PlayPlain(Jump, "touch CentralPoint Toy01(Clone)", Yummy(1), Yummy(2), Basket, "wait 3",
				Attempt, Down, Up, Basket, "wait 4", "dump"));

			Assert.Contains("StageResult: type = WIN, Attempts Left = -1", output);
			// Two yummies reach only the first threshold, so the win comes with 1 star.
			Assert.Contains("GetStarsForYummies yummies = 2, result = 1", output);
			Assert.Contains("titleWin: \"Stage 1 complete!\"", output);
		}

		[Fact]
		public void StarThresholdsAreSortedAndAMissingOneIsOutOfReach()
		{
			// The thresholds are given unsorted (5, 2, 3) and are read back sorted as 2, 3 and 5
			// for stars 1 to 3.
			var goals = new StageGoals(1, new GameEntities.StageGoalsEntity { Id = 1, YummiesByStar = new[] { 5, 2, 3 }, Toys = new long[0] });
			Assert.Equal(new[] { 2, 3, 5 }, new[] { 1, 2, 3 }.Select(goals.GetYummiesForStar));
			// Completing the stage takes the lowest threshold, 2.
			Assert.Equal(2, goals.GetYummiesForComplete());
			Assert.Equal(0, goals.GetStarsForYummies(1));
			Assert.Equal(2, goals.GetStarsForYummies(4));

			var partial = new StageGoals(1, new GameEntities.StageGoalsEntity { Id = 2, YummiesByStar = new[] { 2 }, Toys = new long[0] });
			// With one threshold, star 3 has none and gets UNSETTED_TARGET_COUNT, so even 1000
			// yummies earn only 1 star.
			Assert.Equal(StageGoals.UNSETTED_TARGET_COUNT, partial.GetYummiesForStar(3));
			Assert.Equal(1, partial.GetStarsForYummies(1000));
		}
	}
}
