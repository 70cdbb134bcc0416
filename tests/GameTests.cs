/*
 * Exercises the game end to end: most cases build a Scene, feed it text commands through Run and
 * check the screen text it returns. They also check the GameState JSON persisted under the
 * "GameState" key and the logged lines such as ad, sound and analytics messages. The constructor
 * must run before any Scene exists, because Engine.Reset clears all objects and makes PlayerPrefs
 * read the new per-test file. The drag helpers turn world points into grid cells through
 * Scene.CellOf and aim each drag so the fragment lands on origPos; Solve does this for every
 * fragment to finish a level. The last cases build single components on bare GameObjects and step
 * Engine.Frame by hand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Each test starts the game from the example's scene, with its own PlayerPrefs file, and drives it by commands.
public class GameTests {

	Scene scene;
	StringWriter log = new StringWriter();

	public GameTests() {
		// A new file name per test keeps saved state from leaking between tests. Engine.Reset
		// below drops the cached prefs, so the next read uses this path.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		// Fixed so the expected labels in screen text are the English ones whatever LANG holds.
		Application.systemLanguage = SystemLanguage.English;
		// Makes default number formatting, such as ToString("00.0") below, use a dot on any
		// machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Debug.Log writes to Console.Error, so this collects every logged line for the Contains
		// checks on log.
		Console.SetError(log);
		Engine.Reset();
	}

	/// <summary>
	/// A second call within a test builds another Scene over the same PlayerPrefs data, which the
	/// tests use as a restart.
	/// </summary>
	string Start() {
		scene = new Scene();
		return scene.Run("");
	}

	/// <summary>
	/// Only active fragments are found, since the stub's GetComponentsInChildren returns nothing
	/// under an inactive object.
	/// </summary>
	MovableTileController[] Fragments {
		get { return scene.field.fragmentsContainer.GetComponentsInChildren<MovableTileController>(); }
	}

	/// <summary>
	/// Parses what the game last persisted rather than its in-memory state, so a check here proves
	/// the save happened.
	/// </summary>
	GameState Saved {
		get { return JsonUtility.FromJson<GameState>(PlayerPrefs.GetString("GameState", null)); }
	}

	// A tile of the fragment that is the front-most at its centre, so a press there takes it.
	static Transform FreeTile(MovableTileController fragment) {
		// First throws when every tile of the fragment is covered by another fragment.
		return fragment.transform.ChildrenToArray().First(t => Physics2D.OverlapPoint(t.position, 1 << Scene.FragmentsLayer).transform == t);
	}

	/// <summary>
	/// Commands take grid cells, not world units. The from point must hit a tile of the fragment,
	/// and to is where that same tile should land.
	/// </summary>
	string Drag(Vector3 from, Vector3 to) {
		var (fromColumn, fromRow) = scene.CellOf(from);
		var (toColumn, toRow) = scene.CellOf(to);
		return scene.Run("drag " + fromColumn + " " + fromRow + " " + toColumn + " " + toRow);
	}

	/// <summary>
	/// The target is the tile shifted by the fragment's offset from origPos, so the whole fragment
	/// ends on origPos. Example: a fragment at (3,1) with origPos (0,0) and a tile at (3.5,1) gives
	/// the target (0.5,0).
	/// </summary>
	string DragHome(MovableTileController fragment) {
		var tile = FreeTile(fragment);
		return Drag(tile.position, tile.position - fragment.transform.position + fragment.origPos);
	}

	// Back-most fragments first, so that no fragment put home hides one still to move.
	string Solve() {
		var screen = "";
		foreach (var fragment in Fragments.OrderByDescending(f => f.transform.position.z)) {
			screen = DragHome(fragment);
		}
		// Only the screen after the last drag is returned, which is the one that can show the
		// completion dialog.
		return screen;
	}

	[Fact]
	public void StartLoadsStateShowsMainMenuAndSendsStart() {
		// Unparseable saved JSON must not stop start-up. The check on Saved can only pass if the
		// game wrote a valid fresh state over it.
		PlayerPrefs.SetString("GameState", "{not json");
		var screen = Start();
		Assert.StartsWith("main menu: [play] | [stats] | [settings] | [exit] | [app]", screen);
		Assert.DoesNotContain("game view", screen);
		Assert.Equal(0, Saved.completedLevels);
		Assert.Contains("analytics Start levels=0", log.ToString());
	}

	[Fact]
	public void PlayLaysOutTheLevelOfTheSeed() {
		Start();
		var screen = scene.Run("play");
		Assert.DoesNotContain("main menu", screen);
		Assert.Contains("game view", screen);
		var tiles = scene.field.tilesContainer.GetComponentsInChildren<TileController>();
		// With default settings the test expects 64 tiles all of one shape class, and 6 fragments
		// of distinct colours that together hold all 64 tiles.
		Assert.Equal(64, tiles.Length);
		Assert.Single(tiles.Select(t => t.GetType()).Distinct());
		Assert.Equal(6, Fragments.Length);
		Assert.Equal(6, Fragments.Select(f => f.color).Distinct().Count());
		Assert.Equal(64, Fragments.Sum(f => f.transform.childCount));
		// No fragment starts on its home position, so nothing is solved in advance.
		Assert.All(Fragments, f => Assert.True(f.transform.position != f.origPos));
		Assert.False(scene.game.timer.pause);
		var layout = Fragments.Select(f => f.transform.position).ToList();

		PlayerPrefs.path += ".new";
		Start();
		scene.Run("play");
		// A list of Vector3 compares with exact Equals element by element, not with the tolerant
		// == operator.
		Assert.Equal(layout, Fragments.Select(f => f.transform.position));
	}

	/// <summary>
	/// Switching off two of the three shapes leaves the third as the field's tile prefab. Each row
	/// names the two shapes turned off and the tile class expected.
	/// </summary>
	[Theory]
	[InlineData("hexagon", "triangle", typeof(RectTileController))]
	[InlineData("rectangle", "triangle", typeof(HexagonTileController))]
	[InlineData("rectangle", "hexagon", typeof(TriangleTileController))]
	public void DragSnapsFragmentOntoFieldTile(string off, string alsoOff, Type shape) {
		Start();
		scene.Run("settings");
		scene.Run(off);
		scene.Run(alsoOff);
		scene.Run("back");
		scene.Run("play");
		Assert.IsType(shape, scene.field.tilePrefab);
		var fragment = Fragments.First();
		var tile = FreeTile(fragment);
		// The field cell this tile must cover once the fragment sits at origPos.
		var home = tile.position - fragment.transform.position + fragment.origPos;
		var (column, row) = scene.CellOf(home);
		var screen = DragHome(fragment);
		Assert.True(fragment.transform.position == fragment.origPos);
		Assert.Contains("sound fragment", log.ToString());
		var fieldTile = Physics2D.OverlapPoint(home, 1 << Scene.TilesLayer).GetComponent<TileController>();
		Assert.False(fieldTile.isEmpty);
		Assert.Equal(fieldTile.touchColor, fieldTile.GetComponent<SpriteRenderer>().color);
		// Grid rows begin with the row number padded to three characters plus a space, so column c
		// is character c+4. A fragment named "2" is drawn as 'C'; for example, column 0 of row 5
		// is the fifth character of "  5 ...".
		Assert.Equal((char)('A' + int.Parse(fragment.gameObject.name)), screen.Split('\n').First(l => l.StartsWith(row.ToString().PadLeft(3) + " "))[column + 4]);

		var other = FreeTile(Fragments.Last());
		var camera = scene.camera;
		// Drags in screen space through the event system instead of a command, ending 0.2 off an
		// already taken tile in x and y.
		EventSystem.Drag(camera, camera.WorldToScreenPoint(other.position), camera.WorldToScreenPoint(tile.position + new Vector3(0.2f, 0.2f, 0)), 10);
		scene.Run("");
		// The dropped tile snaps exactly onto the occupied tile's x and y despite the offset (z
		// ignored), and one of the two overlapping tiles takes the Warning colour.
		Assert.True((other.position - tile.position).SetZ(0) == Vector3.zero);
		Assert.Contains(new[] { tile, other }, t => t.GetComponent<SpriteRenderer>().color.Equals(Scene.Warning));
	}

	[Fact]
	public void CompletingLevelSavesAndShowsDialog() {
		Start();
		scene.Run("play");
		var screen = Solve();
		var state = Saved;
		Assert.Equal(1, state.completedLevels);
		Assert.Single(state.levelTimes);
		Assert.NotEqual(0, state.seed);
		Assert.True(scene.game.timer.pause);
		// Formatted as the dialog shows it, with one decimal. With only one completed level, both
		// the average and the level time equal it.
		var time = state.levelTimes[0].ToString("00.0");
		Assert.Contains("level completed: Level: | 1 | Average time: | " + time + " | Level time: | " + time + " (red) | Level score: | stars 5.0/5 | [next]", screen);
		Assert.Contains("analytics LevelComplete", log.ToString());
		Assert.Contains("sound level completed", log.ToString());
	}

	[Fact]
	public void NextLevelShowsInterstitialThenStartsAnotherLevel() {
		Start();
		scene.Run("play");
		Solve();
		// Comparing the layouts before and after "next" shows that a new level was laid out rather
		// than the solved one kept.
		var before = Fragments.Select(f => f.transform.position).ToList();
		var screen = scene.Run("next");
		Assert.Contains("interstitial shown", log.ToString());
		Assert.DoesNotContain("level completed", screen);
		Assert.NotEqual(before, Fragments.Select(f => f.transform.position));
		Assert.False(scene.game.timer.pause);
	}

	[Fact]
	public void TimerShowsElapsedTimeAgainstAverageAndStars() {
		// A single stored time of 10 s sets the average; the other GameState fields keep their
		// defaults.
		PlayerPrefs.SetString("GameState", "{\"levelTimes\":[10]}");
		Start();
		Assert.Contains("game view: Average time: | 10.0 | 000.6 (green) | stars 5.0/5", scene.Run("play"));
		Assert.Contains("game view: Average time: | 10.0 | 016.3 (red) | stars 0.9/5", scene.Run("wait 15"));
	}

	[Theory]
	[InlineData(2f, 10f, 1f)]
	[InlineData(7.5f, 10f, 0.75f)]
	[InlineData(15f, 10f, 0.25f)]
	[InlineData(40f, 10f, 0f)]
	[InlineData(40f, 0.5f, 0.3f)]
	public void StarScoreFollowsElapsedAgainstAverage(float elapsed, float average, float score) {
		Start();
		scene.Run("play");
		// The preset 0.3 makes a case that leaves the score unchanged visible. The last row
		// (average 0.5) expects exactly that value back.
		scene.game.timer.starScore.score = 0.3f;
		scene.game.timer.StartCountdown(elapsed, average);
		Assert.Equal(score, scene.game.timer.starScore.score, 3);
	}

	[Fact]
	public void SkipButtonPlaysVideoThenFragmentsGlideHome() {
		Start();
		Assert.DoesNotContain("[skip]", scene.Run("play"));
		// The skip button is absent right after play and present after another second of play.
		Assert.Contains("[skip]", scene.Run("wait 1"));
		var screen = scene.Run("skip");
		Assert.Contains("rewarded video watched", log.ToString());
		Assert.Contains("skip dialog: After the video the current level will be skipped. | [ok: Play]", screen);
		Assert.True(scene.game.timer.pause);
		// The saved seed is non-zero here, so a level seed is already stored when the skip dialog
		// shows.
		Assert.NotEqual(0, Saved.seed);
		Assert.Contains(Fragments, f => f.transform.position != f.origPos);
		// Right after the skip, some fragments are still away. Five seconds later all are on
		// origPos, so the solution is animated rather than set at once.
		scene.Run("wait 5");
		Assert.All(Fragments, f => Assert.True(f.transform.position == f.origPos));
		Assert.DoesNotContain("skip dialog", scene.Run("ok"));
		// Confirming the dialog starts another level, so the fragments are scattered again.
		Assert.Contains(Fragments, f => f.transform.position != f.origPos);
	}

	[Fact]
	public void MainMenuPausesAndPlayResumesSameLevel() {
		Start();
		scene.Run("play");
		var layout = Fragments.Select(f => f.transform.position).ToList();
		scene.Run("wait 3");
		var screen = scene.Run("menu");
		Assert.StartsWith("main menu:", screen);
		Assert.DoesNotContain("game view", screen);
		Assert.True(scene.game.timer.pause);
		// Opening the menu persists the elapsed time. Three seconds were waited, and the upper
		// bound of 5 leaves room for frames that the commands run themselves.
		var time = Saved.currentLevelTime;
		Assert.InRange(time, 3f, 5f);
		scene.Run("wait 2");
		scene.Run("play");
		// Two more seconds passed in the menu, yet the resumed timer is within a second of the
		// saved time, so menu time is not counted.
		Assert.InRange(scene.game.timer.elapsedTime, time, time + 1f);
		// Uses the tolerant == of Vector3, and compares each fragment with its own earlier
		// position by index.
		Assert.All(Fragments, f => Assert.True(f.transform.position == layout[Array.IndexOf(Fragments, f)]));
	}

	[Fact]
	public void StatsShowLevelsAverageAndLastTimes() {
		// The average of 15 is the mean of 20 and 10. Here 20.0 shows red and 10.0 green, and
		// unused slots of the ten show --.-.
		PlayerPrefs.SetString("GameState", "{\"levelTimes\":[20,10],\"completedLevels\":2}");
		Start();
		Assert.Contains("stats: Levels: | 2 | Average time: | 15.0 | -= Last 10 levels =- | 1: 20.0 (red) | 2: 10.0 (green) | 3: --.- (green)", scene.Run("stats"));
	}

	[Fact]
	public void SettingsAreKeptAndUsedByNextPlay() {
		Start();
		scene.Run("settings");
		// A level is started and left through the menu before the second round of changes. The
		// next play must still use the new size, shape and count.
		scene.Run("size 10");
		scene.Run("back");
		scene.Run("play");
		scene.Run("menu");
		scene.Run("settings");
		scene.Run("fragments 4");
		scene.Run("size 4");
		scene.Run("volume 0.5");
		scene.Run("rectangle");
		scene.Run("hexagon");
		// Each shape command toggles its option; with rectangle and hexagon off, only triangle
		// remains.
		Assert.Contains("[ ] rectangle | [ ] hexagon | [x] triangle", scene.Run("triangle"));
		Assert.Equal(0.5f, AudioListener.volume);
		scene.Run("back");
		scene.Run("play");
		// A field size of 4 gives 4 × 4 = 16 triangle tiles.
		Assert.Equal(16, scene.field.tilesContainer.GetComponentsInChildren<TriangleTileController>().Length);
		Assert.Equal(4, Fragments.Length);
		var tiles = scene.field.tilesContainer.GetComponentsInChildren<BoxCollider2D>().Select(c => c.bounds).ToList();
		// Min x plus max x is zero only when the field is centred on the origin; bounds from -2 to
		// 2 sum to 0.
		Assert.Equal(0f, tiles.Min(b => b.min.x) + tiles.Max(b => b.max.x), 3);
		Assert.Equal(0f, tiles.Min(b => b.min.y) + tiles.Max(b => b.max.y), 3);

		// A second Start shows every changed setting read back from the saved data.
		Start();
		Assert.Contains("fragments 4 | Field size | size 4 | Sound volume | volume 0.5 | Shapes | [ ] rectangle | [ ] hexagon | [x] triangle", scene.Run("settings"));
	}

	[Theory]
	[InlineData(SystemLanguage.German, "[play: Spielen]")]
	[InlineData(SystemLanguage.Russian, "[play: Играть]")]
	public void LabelsAreInSystemLanguage(SystemLanguage language, string play) {
		// Set before Start so the scene is built with it.
		Application.systemLanguage = language;
		Assert.Contains(play, Start());
	}

	/// <summary>
	/// Unknown language falls back to the English text. French, though the stub recognises it,
	/// gives the key itself, as does an unknown key in German.
	/// </summary>
	[Theory]
	[InlineData(SystemLanguage.Unknown, "play", "Play")]
	[InlineData(SystemLanguage.French, "play", "play")]
	[InlineData(SystemLanguage.German, "no such key", "no such key")]
	public void TranslationFallsBack(SystemLanguage language, string key, string text) {
		Application.systemLanguage = language;
		Assert.Equal(text, I18nText.GetI18nString(key));
	}

	[Fact]
	public void ProgressSurvivesRestart() {
		Start();
		scene.Run("play");
		Solve();
		var saved = PlayerPrefs.GetString("GameState", null);
		// Start runs before stats. Merely starting and viewing stats must leave the saved JSON
		// unchanged, character for character.
		Assert.Contains("stats: Levels: | 1 | Average time: | ", Start() + scene.Run("stats"));
		Assert.Equal(saved, PlayerPrefs.GetString("GameState", null));
	}

	[Fact]
	public void ExitEndsTheProgram() {
		var output = new StringWriter();
		Console.SetOut(output);
		// Scene.Main reads commands from standard input. After exit, the following play must not
		// be acted on, so no game view is printed.
		Console.SetIn(new StringReader("exit\nplay\n"));
		Scene.Main();
		Assert.True(Application.quit);
		Assert.DoesNotContain("game view", output.ToString());
	}

	[Fact]
	public void LinkedAppButtonOpensMarketOrHidesWithoutPackage() {
		Start();
		scene.Run("app");
		// The button's URL shows up in the log. A LinkedAppButton added outside the scene
		// deactivates its object as soon as the constructor adds it.
		Assert.Contains("open url market://details?id=com.example.linkedapp", log.ToString());
		Assert.False(new GameObject("app", typeof(LinkedAppButton)).activeSelf);
	}

	[Fact]
	public void DebugElementsHideAtStart() {
		scene = new Scene();
		// Render before any Run shows the debug element; the first Run no longer shows it.
		Assert.Contains("debug: debug", scene.Render());
		Assert.DoesNotContain("debug", scene.Run(""));
	}

	[Fact]
	public void PointsCounterCountsUpOverDuration() {
		var counter = new GameObject("points", typeof(PointsCounter), typeof(Text)).GetComponent<PointsCounter>();
		counter.label = counter.GetComponent<Text>();
		counter.deltaDuration = 1f;
		// Shows 10 at once and counts toward 16 (10 plus 6) over deltaDuration.
		counter.ShowPoints(10, 6);
		Assert.Equal("10", counter.label.text);
		// 16 frames at 1/30 s are about 0.53 s of the 1 s count, so an intermediate value between
		// 11 and 15 is expected.
		for (int i = 0; i < 16; i++) {
			Engine.Frame();
		}
		Assert.InRange(int.Parse(counter.label.text), 11, 15);
		// 30 more frames bring the total to about 1.53 s, past the 1 s duration, so the count has
		// reached its end.
		for (int i = 0; i < 30; i++) {
			Engine.Frame();
		}
		Assert.Equal("16", counter.label.text);
	}

	[Fact]
	public void SkipLevelDialogShowsPointsAndPassesAnswer() {
		// Animator and Button sit on the same object, where the test reads the "visible" flag and
		// the yes button.
		var dialog = new GameObject("dialog", typeof(SkipLevelDialogController), typeof(Animator), typeof(Button)).GetComponent<SkipLevelDialogController>();
		dialog.labelAvailablePoints = new GameObject("available", typeof(Text)).GetComponent<Text>();
		dialog.labelCostPoints = new GameObject("cost", typeof(Text)).GetComponent<Text>();
		dialog.buttonYes = dialog.GetComponent<Button>();
		var answers = new List<bool>();
		// Available 7 and cost 3 show as "7" and "-3". With the third argument true, the yes
		// button is not interactable, and answers.Add receives the value passed to Approve.
		dialog.ShowDialog(7, 3, true, answers.Add);
		Assert.True(dialog.GetComponent<Animator>().GetBool("visible"));
		Assert.False(dialog.buttonYes.interactable);
		Assert.Equal("7", dialog.labelAvailablePoints.text);
		Assert.Equal("-3", dialog.labelCostPoints.text);
		dialog.Approve(true);
		Assert.False(dialog.GetComponent<Animator>().GetBool("visible"));
		Assert.Equal(new[] { true }, answers);
	}

	[Theory]
	[InlineData(4, 8)]
	[InlineData(8, 6)]
	[InlineData(10, 3)]
	public void LayoutGeneratorCutsConnectedFragmentsCoveringEveryCellOnce(int size, int pieces) {
		// Each fragment is an array of size*size cells, positive where the fragment owns the cell.
		// Seed 5 is fixed so the last line can demand the same layout from a second generator.
		var layout = new LayoutGenerator { seed = 5 }.GenerateLayout(size, pieces);
		Assert.Equal(pieces, layout.Length);
		// Every cell belongs to exactly one fragment.
		Assert.All(Enumerable.Range(0, size * size), cell => Assert.Single(layout, fragment => fragment[cell] > 0));
		foreach (var fragment in layout) {
			var cells = Enumerable.Range(0, size * size).Where(c => fragment[c] > 0).ToList();
			var reached = new HashSet<int> { cells[0] };
			for (var grown = true; grown;) {
				grown = false;
				// Flood fill over four neighbours: a difference of size is the cell above or
				// below, and a difference of 1 counts only within one row. With size 4, cells 3
				// and 4 are not neighbours.
				foreach (var c in cells.Where(c => !reached.Contains(c) && reached.Any(r => Math.Abs(r - c) == size || Math.Abs(r - c) == 1 && r / size == c / size)).ToList()) {
					grown = reached.Add(c);
				}
			}
			// Reaching every cell means the fragment is one connected piece.
			Assert.Equal(cells.Count, reached.Count);
		}
		Assert.Equal(layout, new LayoutGenerator { seed = 5 }.GenerateLayout(size, pieces));
	}

	[Fact]
	public void GameStateKeepsLastTenTimesNewestFirst() {
		var state = new GameState();
		// Times 1 to 12 are recorded; only the last ten, 12 down to 3, remain, newest first.
		for (int i = 1; i <= 12; i++) {
			state.CompleteLevel(i);
		}
		Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => (float)i), state.levelTimes);
		// 7.5 is the mean of 3 through 12 (75 / 10).
		Assert.Equal(7.5f, state.CurrentPhaseAverageTime);
		Assert.Equal(12, state.completedLevels);
		var seed = state.seed;
		state.currentLevelTime = 5;
		// Skipping picks a new seed and clears the current level time.
		state.SkipLevel();
		Assert.NotEqual(seed, state.seed);
		Assert.Equal(0, state.currentLevelTime);
	}
}
