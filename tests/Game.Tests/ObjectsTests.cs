using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	public class ObjectsTests
	{
		// Stage 2001 holds the obstacles, movers, hinge, portal, trampoline, sign, generator and blinker; 2002 the carousel and the skills.
		static readonly string[] Jump = { "mouse down 512 583", "mouse up 512 583", "wait 0.3" };
		static readonly string[] Pause = { "press StageScoreWindowV2.OnPressPauseButton", "wait 1" };

		/// <summary>Plays a chapter 2 stage: the saves have every stage before it done, so Continue loads it, and the camera's preview is waited out.</summary>
		static string Play(long stage, string settings, params object[] commands) { return PlayIn(HostRun.NewFolder(Saves(stage, settings)), commands); }

		static string Saves(long stage, string settings)
		{
			string stages = string.Join(", ", new long[] { 1001, 1002, 1003, 1004, 2001, 2002 }.Where(id => id <= stage)
				.Select(id => "'" + id + "': {'StageId': " + id + ", 'IsOpened': true, 'IsCompleted': " + (id < stage ? "true" : "false") + ", 'BestStars': 3}"));
			return "{\"GAMER_MAPS_DATA\": \"" + ("{'stageHolders': {" + stages + "}}").Replace("'", "\\\"") + "\""
				+ (settings == null ? "" : ", \"GAMER_SETTINGS_DATA\": \"" + settings.Replace("'", "\\\"") + "\"") + "}";
		}

		static string PlayIn(string folder, object[] commands) { return HostRun.RunIn(folder, HostRun.Commands(HostRun.ToPlainStage, commands)); }

		/// <summary>Plays as Play does, with a data table of this build's read before the game's own.</summary>
		static string PlayWithData(long stage, string table, string json, params object[] commands)
		{
			string folder = HostRun.NewFolder(Saves(stage, null));
			Directory.CreateDirectory(Path.Combine(folder, "data", "Dictionaries"));
			File.WriteAllText(Path.Combine(folder, "data", "Dictionaries", table + ".json"), json);
			return PlayIn(folder, commands);
		}

		/// <summary>What each `dump NAME` printed for the objects of that name, in order.</summary>
		static string[] States(string output, string name)
		{
			return Regex.Matches(output, "Object " + Regex.Escape(name) + ": (.*)").Select(m => m.Groups[1].Value).ToArray();
		}

		[Fact]
		public void AnObstacleHitPlaysTheHitAnimationAndSoundAndOnLowQualityAPoofAndACollisionPhraseUnlessJustAfterAYummy()
		{
			string output = Play(2001, "{'Quality': 'LOW'}", Jump, "touch CentralPoint Barrier01(Clone)", "dump animationGO", "dump wooden_poof(Clone)", "dump",
				"wait 1", "touch CentralPoint Yummy01(Clone)", "touch CentralPoint BarrierMovable01(Clone)", "dump");

			Assert.Matches(@"> touch CentralPoint Barrier01\(Clone\)\nAudio: gamer_hit\d* \(volume 1\)\nAudio: stage_collision \(volume 1\)\n", output);
			Assert.Contains("playing panda_hit01", States(output, "animationGO")[0]);
			Assert.Single(States(output, "wooden_poof(Clone)"));
			Assert.Matches("label: \"(Bump|Ouch)!\"", output);
			// A hit within the delay after a yummy plays the hit but no collision sound or phrase.
			string afterYummy = HostRun.After(output, "touch CentralPoint BarrierMovable01(Clone)");
			Assert.Matches("Audio: gamer_hit", afterYummy);
			Assert.DoesNotMatch("stage_collision|Bump|Ouch", afterYummy);
		}

		[Fact]
		public void APortalHoldsTheGamerAtTheExitWithItsCollidersOffThenLaunchesItAlongTheExitsUpAxis()
		{
			string output = Play(2001, null, Jump, "touch CentralPoint portalPart_GO(Clone)", "dump CentralPoint", "wait 0.3", "dump CentralPoint", "wait 0.3", "dump CentralPoint");

			string[] gamer = States(output, "CentralPoint");
			// The exit sits at (300, 1100) on the stage, turned 90 degrees: its up axis points left.
			Assert.Equal("at (3.0, -3.3), angle 0, velocity (0.0, 0.0), spin 0.0, collider off", gamer[0]);
			Assert.Equal(gamer[0], gamer[1]);
			Assert.Matches(@"velocity \(-0\.\d, -[\d.]+\), spin 0.0, collider on", gamer[2]);
			Assert.Matches(@"portal_in \(volume 1\)\n(.*\n)*> wait 0.3\n(.*\n)*> wait 0.3\nAudio: portal_out", output);
		}

		[Fact]
		public void ATrampolinePushesTheGamerUpThenWaitsItsDelayBeforePushingAgain()
		{
			const string Touch = "touch CentralPoint Trampoline01(Clone)";
			string output = Play(2001, null, Jump, Touch, "dump CentralPoint", "dump animation", "wait 0.5", Touch, "wait 1", Touch);

			Assert.Matches(@"velocity \(0.0, [1-9][\d.]+\)", States(output, "CentralPoint")[0]);
			Assert.Contains("playing animation", States(output, "animation")[0]);
			Assert.Equal(new[] { true, false, true }, Regex.Split(output, "> " + Regex.Escape(Touch)).Skip(1).Select(s => s.Contains("Audio: trampoline (volume 1)\n")));
		}

		[Fact]
		public void AHingedPartSwingsByItsMassWhenHit()
		{
			string output = Play(2001, null, "dump hinge_GO", Jump, "touch CentralPoint hinge_GO", "wait 0.5", "dump hinge_GO");

			string[] hinge = States(output, "hinge_GO");
			Assert.Contains("angle 0,", hinge[0]);
			// The gamer falls past the pin's right side: the part, of mass 2, turns clockwise.
			Assert.Matches(@"at \(-3.0, -1.3\), angle 35\d, collider on, velocity \(0.0, 0.0\), spin -0.3", hinge[1]);
		}

		[Fact]
		public void AGeneratorScattersItemsThatFadeBackIntoThePoolAndAreReused()
		{
			string output = Play(2001, null, "wait 10", "dump Leaf01(Clone)");

			// One item every 2 s living 3 s: after many cycles, one fresh item and one fading out.
			string[] items = States(output, "Leaf01(Clone)");
			Assert.Equal(2, items.Length);
			Assert.Contains(items, s => Regex.IsMatch(s, @"alpha 0\.[0-9]"));
			// Each is tilted at random within 30 degrees either way.
			Assert.All(items, s => Assert.Matches(@"angle (3[3-5]\d|[12]?\d|30),", s));
		}

		[Fact]
		public void ABlinkerCyclesVisibleBlinkingInvisibleBlinkingWithItsColliderOffWhileInvisibleAndStartsOverFromAnUnknownState()
		{
			string output = Play(2001, null, Jump, Enumerable.Repeat(new[] { "dump Blinker01(Clone)", "touch CentralPoint Blinker01(Clone)", "wait 0.5" }, 12).ToArray());

			// Each state once in turn: 2 s visible, 1 s blinking, 2 s invisible, 1 s blinking back.
			string[] states = States(output, "Blinker01(Clone)").Select(s => s.Substring(s.IndexOf("angle 0, ") + 9)).ToArray();
			Assert.Equal(new[] { "collider on", "playing blink, collider on", "collider off, container hidden", "playing blink backwards, collider off", "collider on" },
				states.Where((s, i) => i == 0 || s != states[i - 1]));
			// The gamer meets it only while its collider is on.
			string[] touches = Regex.Split(output, "> touch CentralPoint Blinker01\\(Clone\\)\n").Skip(1).Select(s => s.Substring(0, s.IndexOf("> "))).ToArray();
			Assert.All(states.Zip(touches), p => Assert.Equal(p.First.Contains("collider off"), p.Second.Contains("Warning: touch: Blinker01(Clone)'s collider is off") && !p.Second.Contains("gamer_hit")));
			Assert.Contains(touches, t => t.Contains("Audio: gamer_hit"));

			var blinker = new BaseBlinkObject { currentState = (GameEntities.EBlinkState)7 };
			Assert.Equal(GameEntities.EBlinkState.VISIBLE, blinker.GetNextState());
		}

		[Fact]
		public void ASlowSteppingRotatorTurnsAtItsSpeedPastTheMirrorOfItsNextStop()
		{
			// At 20 degrees a second, one step of a cycle turns from 325 through 340 to 20: -20 and 20 are different angles.
			string output = PlayWithData(2001, "RotatableModificatorEntity", """
				[{"Id": 1, "Speed": 90, "RotatingType": "CLOCKWISE"}, {"Id": 2, "Speed": 20, "AngleOffset": 100, "Delay": 1, "RotatingType": "COUNTERCLOCKWISE"}]
				""",
				"wait 40", Enumerable.Repeat(new[] { "dump BarrierRotatable01(Clone)", "wait 0.5" }, 40).ToArray());

			// Each dump shows the steady rotator, then the stepping one.
			int[] angles = States(output, "BarrierRotatable01(Clone)").Where((s, n) => n % 2 == 1).Select(s => int.Parse(Regex.Match(s, @"angle (\d+)").Groups[1].Value)).ToArray();
			Assert.Contains(340, angles.Select(a => a / 10 * 10));
			Assert.All(angles.Zip(angles.Skip(1)), p => Assert.InRange((p.Second - p.First + 360) % 360, 0, 11));
		}

		static readonly string[] Movers = { "dump BarrierMovable01(Clone)", "dump BarrierRotatable01(Clone)" };

		/// <summary>The positions and angles of each mover at each dump of Movers: the speed mover, the timed one, the steady rotator, the stepping one.</summary>
		static string[][] Tracks(string output)
		{
			string[][] dumps = { States(output, "BarrierMovable01(Clone)"), States(output, "BarrierRotatable01(Clone)") };
			return Enumerable.Range(0, 4).Select(k => dumps[k / 2].Where((s, n) => n % 2 == k % 2).Select(s => s.Substring(3, s.IndexOf(", collider") - 3)).ToArray()).ToArray();
		}

		[Fact]
		public void MoversMoveAndTurnButStopWhileAWindowThatStopsPlayIsShown()
		{
			string output = Play(2001, null, Movers, "wait 0.5", Movers, Pause, Movers, "wait 2", Movers, "press StagePauseWindow.OnPressCancelButton", "wait 1.5", Movers);

			foreach (string[] track in Tracks(output))
			{
				Assert.NotEqual(track[0], track[1]);
				Assert.Equal(track[1], track[3]);
				Assert.NotEqual(track[3], track[4]);
			}

			// Windows hidden by a change of state stop play no longer: the settings left open in the menu as F1 loads stage 2001.
			string loaded = HostRun.RunWithPrefs(HostRun.PastTheTutorials, HostRun.Commands("wait 6", "press MainMenuWindow.OnPressSettingsButton", "wait 1", "key F1", "wait 18", Jump, "dump"));
			Assert.Contains("Gamer: JUMP", loaded);
		}

		[Fact]
		public void ModificatorsFollowTheirWaypointAndRotationModes()
		{
			string output = Play(2001, null, Enumerable.Repeat(new[] { Movers[0], Movers[1], "wait 0.5" }, 10).ToArray());

			string[][] tracks = Tracks(output);
			// Relative waypoint 200 up, linear at 100 a second, waiting its delay at the start before leaving for it.
			Assert.Equal("1.3 0.8 0.7 0.7 1.0 1.5 2.0 2.5 2.4 1.9", string.Join(" ", tracks[0].Select(s => Regex.Match(s, @", ([-\d.]+)\)").Groups[1].Value)));
			// Absolute waypoint at x 100 turned 90 degrees, reached over 2 s with a damped start and back.
			Assert.Equal("(0.7, -5.3), angle 78|(1.0, -5.3), angle 89|(0.5, -5.3), angle 68|(-0.2, -5.3), angle 36|(-0.7, -5.3), angle 13|(-1.0, -5.3), angle 1|(-0.5, -5.3), angle 21",
				string.Join("|", tracks[1].Take(7)));
			// Clockwise at 90 degrees a second without a delay; counter-clockwise by 45-degree parts to 100 degrees, then a 1 s delay.
			Assert.Equal("229 184 139 94 49 4 319 274 229 184", string.Join(" ", tracks[2].Select(s => s.Substring(s.LastIndexOf(' ') + 1))));
			Assert.Equal("296 340 340 340 23 68 80 80 111 156", string.Join(" ", tracks[3].Select(s => s.Substring(s.LastIndexOf(' ') + 1))));
		}

		[Fact]
		public void TheCarouselTurnsOnceTouchedAndItsCartsOpenTheirDoorsFromTheSecondPass()
		{
			const string Pass = "touch trigger cartTrigger";
			string output = Play(2002, null, "dump Cart01(Clone)", Jump, "touch CentralPoint Carusel01(Clone)", "wait 1", "dump base_GO", "dump stem1",
				Pass, "dump colliderDoor", Pass, "dump colliderDoor", "dump leftDoor", "wait 1.5", "dump colliderDoor", "dump leftDoor");

			Assert.Equal(new[] { "at (-1.5, -2.1), angle 0", "at (1.5, -2.1), angle 0" }, States(output, "Cart01(Clone)"));
			// The basket's base comes first; the carousel's turns counter-clockwise at 45 degrees a second, its stems kept upright.
			Assert.Matches(@"angle 4[5-7]$", States(output, "base_GO")[1]);
			Assert.Matches(@"angle (0|360)$", States(output, "stem1")[0]);
			string[] doors = States(output, "colliderDoor"), left = States(output, "leftDoor");
			Assert.EndsWith("collider on", doors[0]);
			Assert.EndsWith("collider off", doors[2]);
			Assert.EndsWith("playing leftDoorOpen", left[0]);
			// Closed again after CartOpenedTime.
			Assert.EndsWith("collider on", doors[4]);
			Assert.EndsWith("playing leftDoorOpen backwards", left[2]);
		}

		[Fact]
		public void JumpingOutOfTheSideCountsAJumpOutAndCompletesItsAchievement()
		{
			// The jump's own toast is gone before the jump-out.
			string output = Play(2002, null, Jump, "wait 2", "touch CentralPoint _LeftJumpOutTrigger", "dump", "quit");

			Assert.Contains("Jump outs=1,", output);
			Assert.Contains("Window TooltipAchievementsWindow\n  nameLabel: \"Out of bounds\"\n  progressLabel: \"1/1\"", output);
			Assert.Contains("Money: 20", output);
		}

		[Fact]
		public void TutorialSignsShowTheirTextsAndFollowALanguageChange()
		{
			string output = Play(2001, null, Pause, "press StagePauseWindow.OnPressSettingsButton", "wait 1",
				"press MainSettingsWindow.OnLanguageScrollRight", "press MainSettingsWindow.OnPressOkButton", "wait 1");

			Assert.Contains("Text line1: Press on the panda\nText line2: and pull to jump", output);
			Assert.Contains("Change global language to ru_RU", output);
			Assert.Contains("Text line1: Нажми на панду\nText line2: и потяни, чтобы прыгнуть", output);
		}

		[Fact]
		public void TheBackgroundFollowsTheCameraItsAmbienceTheDistanceAndTheOuterspaceArrowAGamerAboveTheScreen()
		{
			string output = Play(2001, null, "dump paralax00", "dump paralax01", "dump paralax02", "dump ambient", "mouse down 200 300", "mouse move 200 500", "wait 0.5", "mouse up 200 500",
				"dump paralax00", "dump paralax01", "dump paralax02", "wait 3", Jump, "touch CentralPoint Trampoline01(Clone)", "wait 0.5", "dump ambient", "dump arrowSprite", "dump");

			// Scrolling the camera down moves the near layer twice as far as the far one.
			Assert.Equal(new[] { "at (0.0, -7.5), angle 0", "at (0.0, -8.0), angle 0" }, States(output, "paralax00"));
			Assert.Equal(new[] { "at (0.0, -7.5), angle 0", "at (0.0, -7.7), angle 0" }, States(output, "paralax01"));
			// The third layer's coefficients are left at 0: it keeps its place.
			Assert.Equal(new[] { "at (0.0, -7.5), angle 0", "at (0.0, -7.5), angle 0" }, States(output, "paralax02"));
			// Louder near the background at the bottom, fainter once the trampoline throws the gamer above the screen.
			Assert.Equal(new[] { "at (0.0, -7.5), angle 0, volume 0.43", "at (0.0, -7.5), angle 0, volume 0.15" }, States(output, "ambient"));
			Assert.EndsWith("alpha 1.00", States(output, "arrowSprite")[0]);
			Assert.Contains("Text label: 2 m", output);
		}

		[Fact]
		public void TheRocketFreezesTheGamerAndAPressAndDragAimsAndPowersItsLaunch()
		{
			string output = Play(2002, null, Jump, "touch CentralPoint Rocket01(Clone)", "wait 1", "dump CentralPoint",
				"mouse down 512 583", "dump arrow", "mouse move 400 450", "wait 0.2", "dump arrow", "mouse up 400 450", "dump CentralPoint", "dump");

			Assert.Contains("Text label: Rocket! Press to aim", output);
			Assert.Contains("velocity (0.0, 0.0)", States(output, "CentralPoint")[0]);
			Assert.Contains("> mouse down 512 583\nText label: Pull and let go", output);
			// The arrow turns to the drag: down and to the left.
			Assert.Equal(new[] { "at (0.0, 3.5), angle 0", "at (0.0, 3.5), angle 134" }, States(output, "arrow"));
			// Launched toward the drag: a force of about 5400, between MinForce and MaxForce, on a body of mass 10 for one step.
			Assert.Contains("velocity (-7.7, -7.6)", States(output, "CentralPoint")[1]);
			Assert.DoesNotContain("Text label", output.Substring(output.LastIndexOf("> dump")));
		}

		[Fact]
		public void ASkillWhoseObjectFailsToLoadIsStillCollectedAndLeavesTheGamerFree()
		{
			// This build's data names no rocket object and no antigravity balloon that can be loaded.
			string output = PlayWithData(2002, "SkillEntity", """
				[{"Id": 1, "SkillType": "ROCKET", "UniqueData": "{\"PrefabName\": \"Prefabs/Skills/None\"}"},
				{"Id": 2, "SkillType": "ANTI_GRAVITY", "UniqueData": "{\"PrefabName\": \"Prefabs/Skills/AntigravitySkillObject\", \"BaloonPrefabName\": \"Prefabs/Skills/None\", \"Gravity\": -3, \"Duration\": 3}"}]
				""",
				Jump, "touch CentralPoint Antigravity01(Clone)", "wait 0.5", "dump CentralPoint", "touch CentralPoint Rocket01(Clone)", "wait 0.5", "dump CentralPoint", "dump");

			Assert.DoesNotContain("NullReferenceException", output);
			// The gamer falls on under the usual gravity, neither lifted nor frozen.
			Assert.All(States(output, "CentralPoint"), s => Assert.Matches(@"velocity \(0.0, -([5-9]|\d\d)", s));
			// Each pickup still scores its 20.
			Assert.Contains("bottomLabelScore: \"Score: 40\"", output);
		}

		[Fact]
		public void AntigravityLiftsTheGamerWithABalloonCountingDownUntilTheMouseIsReleased()
		{
			string output = Play(2002, null, Jump, "touch CentralPoint Antigravity01(Clone)", "wait 1.5", "dump", "dump AntigravitySkillBaloon(Clone)", "dump rightHand_GO",
				"dump CentralPoint", "mouse down 100 100", "mouse up 100 100", "wait 0.1", "dump");

			Assert.Contains("Text nameLabel: Antigravity\nText durationLabel: 1", output);
			Assert.Contains("Text timerLabel: 1", output);
			Assert.Equal(States(output, "rightHand_GO")[0], States(output, "AntigravitySkillBaloon(Clone)")[0]);
			Assert.Matches(@"velocity \(0.0, [\d.]+\)", States(output, "CentralPoint")[0]);
			string after = output.Substring(output.LastIndexOf("> dump"));
			Assert.DoesNotContain("nameLabel", after);
			Assert.DoesNotContain("timerLabel", after);
		}
	}
}
