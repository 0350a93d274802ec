/*
 * Drives the game through HostRun command scripts and checks the log each run returns: saves
 * surviving a restart, sound and music cues, analytics events, the result window's share options,
 * and how the music controller picks tracks. HostRun.Commands accepts single commands and string
 * arrays together, so shared sequences like Jump and WinStage1 are spliced into longer scripts.
 * WonFromTheMap runs its script on first use, and both tests that read it share that one output.
 * The last test calls private MusicController methods by reflection through Call instead of
 * running the game.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
	public class SavesTests
	{
		/// <summary>
		/// A tap pressed and released at one screen point; each copy spliced into a script makes
		/// the gamer jump once, as the won run's statistic of Jumps=1 confirms.
		/// </summary>
		static readonly string[] Jump = { "mouse down 512 583", "mouse up 512 583" };
		// Stage 1, or stage 2001 past the tutorials, once started: everything picked up, then a basket wins it.
		static readonly string[] WinStage1 = Jump
			.Concat(Enumerable.Range(1, 4).Select(n => "touch CentralPoint Yummy01(Clone)#" + n))
			.Concat(new[] { "touch CentralPoint Toy01(Clone)", "touch CentralPoint Gift01(Clone)", "touch CentralPoint Basket01(Clone)#1", "wait 4" }).ToArray();


		// From the map to stage 2001, won, then Play for the map; the next track is waited for at the results.
		static readonly Lazy<string> WonFromTheMap = new Lazy<string>(() => HostRun.RunWithPrefs(HostRun.PastTheTutorials, HostRun.Commands("wait 6", "press MainMenuWindow.OnPressMapButton", "wait 4",
			"press GUIMapMarkerObject#1.OnPress", "wait 1", "press MapBriefingWindow.OnPressPlayButton", "wait 18", WinStage1, "wait 10",
			"press StageResultWindow.OnPressPlayButton", "wait 6", "quit")));

		/// <summary>
		/// Runs once with GamePrefsObscured off and once with it on, each time launching twice in
		/// one folder so the second launch reads what the first one saved.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ARestartKeepsMoneyProgressAWornItemAndASetting(bool obscured)
		{
			// A build without tutorials (saved progress can't be given to obscured prefs), so stage 1's Play goes to the map.
			string folder = HostRun.NewFolder();
			// Copies the shipped global settings and writes an edited copy under the run folder's
			// data/Dictionaries, setting GamePrefsObscured and emptying the [1001, 1002, 1003]
			// list; Replace only changes text that matches exactly, including the space after each
			// colon.
			string settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Dictionaries", "GlobalSettingsEntity.json"));
			Directory.CreateDirectory(Path.Combine(folder, "data", "Dictionaries"));
			File.WriteAllText(Path.Combine(folder, "data", "Dictionaries", "GlobalSettingsEntity.json"),
				settings.Replace("\"GamePrefsObscured\": false", "\"GamePrefsObscured\": " + (obscured ? "true" : "false")).Replace("[1001, 1002, 1003]", "[]"));
			// First launch: win stage 1 and dump the result window for its score, go through the
			// map back to the menu, wear the second customize item, step the language once to the
			// right, then quit.
			string first = HostRun.RunIn(folder, HostRun.Commands("wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 10", "press StageDialogueWindow.OnPressSkipButton", "wait 8", WinStage1, "dump",
				"press StageResultWindow.OnPressPlayButton", "wait 6", "press MapStagesWindow.OnPressExitButton", "wait 4",
				"press MainMenuWindow.OnPressCustomizeButton", "wait 1", "press GUICustomizeItem#2.OnPressButton", "press MainCustomizeWindowV2.OnPressOkButton", "wait 1",
				"press MainMenuWindow.OnPressSettingsButton", "wait 1", "press MainSettingsWindow.OnLanguageScrollRight", "press MainSettingsWindow.OnPressOkButton", "wait 1", "quit"));
			// Group 1 holds only the digits, so a label of "Score: 120" gives 120, which the
			// restart must show as stage 1's best.
			string score = Regex.Match(first, "labelScore: \"Score: (\\d+)\"").Groups[1].Value;
			// Obscured saves keep no plain key.
			Assert.Equal(!obscured, HostRun.Prefs(folder).Contains("GAMER_MONEY_DATA"));

			// Second launch in the same folder: the menu dump shows money and language, the
			// customize dump shows the worn hat, and marker #4 opens stage 1's briefing with its
			// best score.
			string restarted = HostRun.RunIn(folder, "wait 6", "dump", "press MainMenuWindow.OnPressCustomizeButton", "wait 1", "dump",
				"press MainCustomizeWindowV2.OnPressCloseButton", "wait 1", "press MainMenuWindow.OnPressMapButton", "wait 4", "press GUIMapMarkerObject#4.OnPress", "wait 1", "dump");
			// The continue label now appears in the language that was picked before quitting.
			Assert.Contains("buttonContinueLabel: \"Продолжить\"", restarted);
			// 9 picked up, 50 for the four candies' achievement.
			Assert.Contains("Money: 59\n", restarted);
			Assert.Contains("hatIcon: sprite customize_hat_01", restarted);
			// Winning stage 1 opened the marker labelled 2.
			Assert.Contains("MapMarker(Clone): sprite map_stage_icon_available\n  label: \"2\"", restarted);
			// Any text may come before the number, but the label must end with the first run's
			// score.
			Assert.Matches("labelBestScore: \"[^\"]* " + score + "\"", restarted);
		}

		[Fact]
		public void AStagePlaysItsSoundsAndNoneWithSoundOff()
		{
			// The losing script: three jumps, each ending on the basket with items still
			// uncollected, use up the two lives left and fail the stage, then Retry is pressed.
			string[] lose = HostRun.Commands("wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 10", "press StageDialogueWindow.OnPressSkipButton", "wait 8",
				Jump, "touch CentralPoint Yummy01(Clone)#1", "touch CentralPoint Basket01(Clone)#1", "wait 3",
				Jump, "touch CentralPoint Basket01(Clone)#1", "wait 3", Jump, "touch CentralPoint Basket01(Clone)#1", "wait 4",
				"press StageResultWindow.OnPressRetryButton", "wait 1", "quit");
			// With no saved settings, every cue shows up in the log at volume 1.
			string on = HostRun.Run(lose);
			Assert.Contains("Audio: stage_started (volume 1)", on);
			// The yummy cue must be the very next line after the touch that collected it.
			Assert.Contains("> touch CentralPoint Yummy01(Clone)#1\nAudio: stage_yummy (volume 1)\n", on);
			Assert.Contains("Audio: stage_jump (volume 1)", on);
			Assert.Contains("Audio: stage_failed (volume 1)", on);
			// The retry cue and the try-again cue must come on consecutive lines.
			Assert.Contains("Audio: stage_retried (volume 1)\nAudio: stage_try_again (volume 1)", on);

			// The same script with saved settings that turn sound off and keep music on; the prefs
			// value is a JSON string that holds escaped JSON.
			string off = HostRun.RunWithPrefs("{\"GAMER_SETTINGS_DATA\": \"{\\\"Language\\\": \\\"en_US\\\", \\\"SoundEnabled\\\": false, \\\"MusicEnabled\\\": true, \\\"MusicVolume\\\": 1}\"}", lose);
			Assert.Contains("Stage retried", off);
			Assert.Contains("Audio: menu_music", off);
			// Only the music, and the background's ambient loop at no volume.
			Assert.DoesNotContain(off.Split('\n'), line => line.StartsWith("Audio:") && !line.Contains("_music") && !line.EndsWith("(volume 0)"));
		}

		[Fact]
		public void MenuMusicCarriesOnToTheMapAndStageTracksChangeAndQuietenAtTheResults()
		{
			// This output comes from the single lazy run that the analytics test also reads.
			string output = WonFromTheMap.Value;
			// The log up to the first marker press covers the menu and the map, and the menu music
			// must start exactly once in it, not again on entering the map.
			string menuToMap = output.Substring(0, output.IndexOf("> press GUIMapMarkerObject"));
			Assert.Single(Regex.Matches(menuToMap, "Audio: menu_music \\(volume 1\\)"));
			// Each stage track start: group 1 is the track name and group 2 is its volume.
			var stage = Regex.Matches(output, "Audio: (stage_music_0\\d) \\(volume ([\\d.]+)\\)").Select(m => m.Groups).ToList();
			// One track plays for the stage and another for the results, and the two must differ.
			Assert.Equal(2, stage.Count);
			Assert.NotEqual(stage[0][1].Value, stage[1][1].Value);
			// At the results: min(music 1, sound 1 x StageResultMusicVolumePercent 0.5).
			Assert.Equal("0.5", stage[1][2].Value);
			// After the last stage track, Play switches to the map state and loads SceneMap.
			Assert.Contains("GlobalStateMap.ActivateState\nLoadScene: SceneMap", output.Substring(output.LastIndexOf("Audio: stage_music")));
			// Once back on the map, the menu music plays again.
			Assert.Contains("Audio: menu_music", output.Substring(output.LastIndexOf("GlobalStateMap.ActivateState")));
		}

		[Fact]
		public void AWonStageIsLoggedToFlurryAndGoogleAnalyticsInOneSession()
		{
			string output = WonFromTheMap.Value;
			Assert.Contains("Flurry: StartSession YOUR_FLURRY_API_KEY", output);
			Assert.Contains("Flurry: LogEvent Loading time {Loading time=", output);
			Assert.Contains("Analytics: GAMER / Customize opened as reward / id = 1,", output);
			// The score and the basket count can vary between runs, so only the fixed prefix of
			// each event is matched.
			Assert.Contains("Flurry: LogEvent Stage completed {Stage completed=Id = 2001, Score = ", output);
			Assert.Contains("Analytics: STAGE / Stage completed / Id = 2001, Score = ", output);
			Assert.Contains("Flurry: LogEvent Stage statistic {Stage id=2001, Jumps=1, Jump outs=0, Baskets=", output);
			// Exactly one session end, and the next line requires it to come after the stage
			// statistic.
			Assert.Single(Regex.Matches(output, "Flurry: EndSession"));
			Assert.True(output.IndexOf("Flurry: EndSession") > output.IndexOf("Stage statistic"));
		}

		[Fact]
		public void TheResultShowsTheShareOptionsOnlyWhenTheInternetCheckIsAnswered()
		{
			// Every stage but the last done: Continue loads chapter 2's stage 2, past SocialNetworksMinStage and no tutorial.
			string saves = HostRun.LastStageOpen(id => 3);
			// The win script: Continue, one jump, three candies and the basket, then a dump of the
			// result window.
			string[] win = HostRun.Commands("wait 6", "press MainMenuWindow.OnPressContinueButton", "wait 16", Jump,
				"touch CentralPoint Yummy01(Clone)#1", "touch CentralPoint Yummy01(Clone)#2", "touch CentralPoint Yummy01(Clone)#3",
				"touch CentralPoint Basket01(Clone)", "wait 4", "dump");
			// With no proxy the internet check gets no answer, so neither share checkbox appears.
			string offline = HostRun.RunWithPrefs(saves, win);

			Assert.Contains("titleWin: \"Bonus stage complete!\"", offline);
			Assert.DoesNotContain("buttonFacebookChecker", offline);
			Assert.DoesNotContain("buttonTwitterChecker", offline);

			// A local listener that answers 200 as the proxy: the check's request is answered.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// Background accept loop: for each connection it reads the request once, up to 4096
			// bytes, replies with an empty 200, and lets the using block close the client.
			Task.Run(() =>
			{
				while (true)
					using (TcpClient client = listener.AcceptTcpClient())
					{
						NetworkStream stream = client.GetStream();
						stream.Read(new byte[4096], 0, 4096);
						stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
					}
			});
			// Port 0 let the system choose a free port; it is read back from LocalEndpoint and
			// passed in as the run's proxy address.
			string online = HostRun.RunWithProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, saves, win);
			// Stops accepting connections once the online run has returned.
			listener.Stop();

			// When the check is answered, both checkboxes appear and are ticked.
			Assert.Contains("buttonFacebookChecker: sprite btn_checkbox_on", online);
			Assert.Contains("buttonTwitterChecker: sprite btn_checkbox_on", online);
		}

		/// <summary>
		/// Calls a non-public instance method by name and returns its result; the name must match
		/// exactly one such method on the target's type.
		/// </summary>
		static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
		}

		/// <summary>
		/// Builds music entities from the given ids, each named "track" plus its id, so Tracks(2,
		/// 3) gives track2 and track3.
		/// </summary>
		static System.Collections.Generic.List<GameEntities.MusicEntity> Tracks(params long[] ids)
		{
			return ids.Select(id => new GameEntities.MusicEntity { Id = id, Name = "track" + id }).ToList();
		}

		[Fact]
		public void TheNextTrackIsNeverTheLastUnlessItIsTheOnlyOne()
		{
			// A controller created directly, outside the game, and driven only through its private
			// methods.
			var music = new MusicController();
			Func<long> next = () => ((GameEntities.AudioEntity)Call(music, "GetNextRandomMusic")).Id;
			// With two tracks, each pick must differ from the one before, so over ten rounds the
			// ids must alternate between 2 and 3.
			Call(music, "PrepareMusic", Tracks(2, 3));
			long last = next();
			for (int i = 0; i < 10; i++)
			{
				long id = next();
				Assert.NotEqual(last, id);
				last = id;
			}
			// With only one track the rule gives way, and the same id comes back every time.
			Call(music, "PrepareMusic", Tracks(4));
			Assert.Equal(4, next());
			Assert.Equal(4, next());
		}
	}
}
