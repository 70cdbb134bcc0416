// The start: does Unity's part. Builds the game's scene in code, runs its frames, carries out typed commands
// and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Scene {

	/// <summary>
	/// Used as bit positions: the tiles container is put on layer 8 and the fragment prefab on
	/// layer 9, so the masks below are 1 &lt;&lt; 8 = 256 and 1 &lt;&lt; 9 = 512.
	/// </summary>
	public const int TilesLayer = 8;
	public const int FragmentsLayer = 9;
	/// <summary>
	/// These colours are given to the controllers and also compared exactly in Describe and Letter,
	/// so a text or tile in any other shade gets no colour note.
	/// </summary>
	public static readonly Color Green = new Color(0, 1, 0);
	public static readonly Color Red = new Color(1, 0, 0);
	public static readonly Color Warning = new Color(1, 0.5f, 0);

	public GameController game;
	public TilesLayoutFieldController field;
	public SettingsController settings;
	public Camera camera;
	/// <summary>
	/// Seconds added by wait commands; Main adds them to the real elapsed time when deciding how
	/// far the frames must catch up.
	/// </summary>
	float waited;
	Transform canvas;

	/// <summary>
	/// Rebuilt by Cells: front maps each grid cell to the tile drawn there, the one with the least
	/// z; fieldTiles maps each cell to a tile of the field itself, ignoring fragments.
	/// </summary>
	Dictionary<(int, int), Transform> front = new Dictionary<(int, int), Transform>();
	Dictionary<(int, int), Transform> fieldTiles = new Dictionary<(int, int), Transform>();
	/// <summary>
	/// Set by Cells: left and top are the world x and y of cell (0, 0)'s centre, the cell sizes are
	/// the steps between centres, and columns and rows count the cells that fit on the screen.
	/// </summary>
	float left, top, cellWidth, cellHeight;
	int columns, rows;

	public static void Main() {
		var scene = new Scene();
		var clock = Stopwatch.StartNew();
		string line = "";
		// Starting with an empty line makes the first pass print the opening screen; the loop ends
		// when ReadLine gives null at the end of input, or when the game quits.
		while (line != null && !Application.quit) {
			// Frames run until the engine's Time.time reaches the real time since start plus all
			// waited seconds, so the game keeps wall-clock pace between commands.
			while (Time.time < clock.Elapsed.TotalSeconds + scene.waited) {
				Engine.Frame();
			}
			Console.WriteLine(scene.Run(line));
			line = Console.ReadLine();
		}
	}

	// The scene is built inactive, its fields set, then activated.
	public Scene() {
		Engine.Reset();
		var root = Obj("scene", null);
		root.SetActive(false);
		camera = Add<Camera>("camera", root.transform);
		camera.transform.localPosition = new Vector3(0, 0, -300);
		var prefabs = Obj("prefabs", root.transform);
		// The prefabs stay inactive, so the templates under them are never Shown and, being
		// inactive in hierarchy, are skipped by the Physics2D point queries.
		prefabs.SetActive(false);
		canvas = Obj("canvas", root.transform).transform;
		game = Add<GameController>("game", root.transform, typeof(AdManager));
		game.adManager = game.GetComponent<AdManager>();

		var menu = Add<Scaler>("main menu", canvas);
		game.mainMenuView = menu;
		Button(menu.transform, "play", game.Play, "play");
		Button(menu.transform, "stats", game.ShowGameStats);
		Button(menu.transform, "settings", () => settings.Show());
		Button(menu.transform, "exit", game.ExitGame);
		// The button is made with an empty action; the link listener is added once the
		// LinkedAppButton component exists.
		var app = Button(menu.transform, "app", () => {}).gameObject.AddComponent(typeof(LinkedAppButton)) as LinkedAppButton;
		app.androidPackage = "com.example.linkedapp";
		app.GetComponent<Button>().onClick.AddListener(app.OpenLink);

		game.gameView = Obj("game view", canvas);
		field = game.tilesField = Add<TilesLayoutFieldController>("field", game.gameView.transform);
		field.camera = camera;
		field.tilesContainer = Add<ColiderBounds>("tiles", field.transform).transform;
		field.tilesContainer.gameObject.layer = TilesLayer;
		field.fragmentsContainer = Obj("fragments", field.transform).transform;
		// At z -100, fragments come before anything at z 0 or above, both in the Physics2D
		// queries, which sort by least z, and in Cells, which draws the least z in each cell.
		field.fragmentsContainer.localPosition = new Vector3(0, 0, -100);
		// These sizes set the grid step: for a hexagon field, Cells makes columns 1.25 / 2 = 0.625
		// wide and rows 0.83 high.
		field.rectangle = Tile<RectTileController>(prefabs.transform, 1f, 1f);
		field.hexagon = Tile<HexagonTileController>(prefabs.transform, 1.25f, 0.83f);
		field.triangle = Tile<TriangleTileController>(prefabs.transform, 0.9f, 1f);
		field.fragmentPrefab = Add<MovableTileController>("fragment", prefabs.transform, typeof(AudioSource));
		field.fragmentPrefab.gameObject.layer = FragmentsLayer;
		field.fragmentPrefab.snapAudio = field.fragmentPrefab.GetComponent<AudioSource>();
		field.fragmentPrefab.layoutTilesMask = 1 << TilesLayer;
		// Eight colours fading from green to red at a fixed blue of 0.5; i = 2 gives (0.25, 0.75,
		// 0.5).
		field.fragmentColors = Enumerable.Range(0, 8).Select(i => new Color(i / 8f, 1f - i / 8f, 0.5f)).ToList();

		var timer = game.timer = Add<TimeCounter>("timer", game.gameView.transform);
		timer.colorGood = Green;
		timer.colorBad = Red;
		// Field returns the blank text beside the translated key, so the controllers write their
		// values into the second label of each pair.
		timer.remainTime = Field(timer.transform, "average_time");
		timer.labelElapsedTime = Label(timer.transform, "");
		timer.starScore = Stars(timer.transform);
		Button(game.gameView.transform, "menu", game.ShowMainMenu);
		game.skipLevelButton = Button(game.gameView.transform, "skip", game.SkipLevelWithRewardedVideo);
		game.skipLevelButton.gameObject.SetActive(false);

		var stats = game.statsView = Add<StatsViewController>("stats", canvas, typeof(Scaler));
		stats.colorSuccess = Green;
		stats.colorFail = Red;
		stats.totalLevels = Field(stats.transform, "total_levels");
		stats.time = Field(stats.transform, "average_time");
		Label(stats.transform, "level_times", true);
		stats.levelTimes = Enumerable.Range(0, 10).Select(i => Label(stats.transform, "")).ToArray();
		// Stats and settings both have a button named back; Run picks whichever one is shown.
		Button(stats.transform, "back", stats.GetComponent<Scaler>().Hide);

		settings = Add<SettingsController>("settings", canvas, typeof(Scaler));
		Label(settings.transform, "difficulty", true);
		// Slider objects take the name argument ("fragments", "size", "volume"), which is what a
		// command must use; the key names only the enclosing panel and its label, so "size 12"
		// sets the field size slider, clamped to 10.
		settings.fragments = Slider(settings.transform, "fragments", "fragments", 3, 8, settings.FragmentsChanged);
		settings.fieldSize = Slider(settings.transform, "size", "field_size", 4, 10, settings.FieldSizeChanged);
		settings.volume = Slider(settings.transform, "volume", "volume", 0, 1, settings.VolumeChanged);
		Label(settings.transform, "shapes", true);
		settings.rectangle = Add<Toggle>("rectangle", settings.transform);
		settings.hexagon = Add<Toggle>("hexagon", settings.transform);
		settings.triangle = Add<Toggle>("triangle", settings.transform);
		Button(settings.transform, "back", settings.GetComponent<Scaler>().Hide);

		var completed = game.levelCompletedDialog = Add<LevelCompletedDialogController>("level completed", canvas, typeof(Scaler), typeof(AudioSource));
		completed.colorSuccess = Green;
		completed.colorFail = Red;
		completed.level = Field(completed.transform, "level_completed");
		completed.averageTime = Field(completed.transform, "average_time");
		completed.levelTime = Field(completed.transform, "level_time");
		Label(completed.transform, "level_score", true);
		completed.levelScore = Stars(completed.transform);
		Button(completed.transform, "next", game.CloseLevelCompleteDialog);

		var skip = game.skipLevelDialog = Add<SkipLevelDialogController>("skip dialog", canvas, typeof(Scaler), typeof(Animator));
		skip.labelAvailablePoints = Field(skip.transform, "rewarded_video");
		skip.labelCostPoints = Label(skip.transform, "");
		// The ok button hides this dialog and then calls Play, the same action as the menu's play
		// button.
		skip.buttonYes = Button(skip.transform, "ok", () => {
			skip.GetComponent<Scaler>().Hide();
			game.Play();
		}, "play");

		var phase = Add<Scaler>("phase dialog", canvas, typeof(AudioSource));
		game.phaseCompletedDialog = phase.gameObject;
		Label(phase.transform, "phase_complete", true);

		Add<Text>("debug", canvas, typeof(DebugElement)).text = "debug";

		// Vector3.up is (0, 1, 0); the zero x scale makes Shown treat these panels as hidden, so
		// Run and Render ignore them until that x becomes non-zero.
		foreach (var hidden in new Component[] { stats, settings, completed, skip, phase }) {
			hidden.transform.localScale = Vector3.up;
		}
		root.SetActive(true);
	}

	/// <summary>
	/// Every object gets a RectTransform first; passing false to SetParent keeps the local
	/// position, rotation and scale instead of the world ones.
	/// </summary>
	static GameObject Obj(string name, Transform parent, params Type[] types) {
		var obj = new GameObject(name, typeof(RectTransform));
		obj.transform.SetParent(parent, false);
		foreach (var type in types) {
			obj.AddComponent(type);
		}
		return obj;
	}

	/// <summary>
	/// T is added ahead of the extra types and fetched back with GetComponent, so callers reach the
	/// extras through the returned component.
	/// </summary>
	static T Add<T>(string name, Transform parent, params Type[] more) {
		return Obj(name, parent, more.Prepend(typeof(T)).ToArray()).GetComponent<T>();
	}

	static Text Label(Transform parent, string text, bool translated = false) {
		var label = Add<Text>("label", parent, translated ? new[] { typeof(I18nText) } : new Type[0]);
		label.text = text;
		return label;
	}

	// A translated label and the text beside it.
	static Text Field(Transform parent, string key) {
		Label(parent, key, true);
		return Label(parent, "");
	}

	/// <summary>
	/// The label shows the key, translated, when one is given, and otherwise the button's name;
	/// Describe compares this label, lowercased, with the name.
	/// </summary>
	static Button Button(Transform parent, string name, Action click, string key = null) {
		var button = Add<Button>(name, parent);
		Label(button.transform, key ?? name, key != null);
		button.onClick.AddListener(click);
		return button;
	}

	static LabeledSliderController Slider(Transform parent, string name, string key, float min, float max, Action changed) {
		var labeled = Add<LabeledSliderController>(key, parent);
		Label(labeled.transform, key, true);
		labeled.slider = Add<Slider>(name, labeled.transform);
		labeled.slider.minValue = min;
		labeled.slider.maxValue = max;
		// The new value is dropped; only changed is called.
		labeled.slider.onValueChanged.AddListener(value => changed());
		return labeled;
	}

	/// <summary>
	/// Describe sums the five fills' x scales, so scales 1, 1, 1, 0.5 and 0 print "stars 3.5/5".
	/// </summary>
	static StarScoreController Stars(Transform parent) {
		var stars = Add<StarScoreController>("stars", parent);
		stars.bestColor = Green;
		stars.worstColor = Red;
		stars.fills = Enumerable.Range(0, 5).Select(i => (RectTransform)Obj("fill", stars.transform, typeof(Image)).transform).ToArray();
		return stars;
	}

	// Tile prefabs: placeholder art, a box collider the size of the grid step.
	static T Tile<T>(Transform prefabs, float width, float height) where T : TileController {
		var tile = Add<T>(typeof(T).Name, prefabs, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TileCollisionHighlighter));
		tile.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
		tile.touchLayerMask = 1 << FragmentsLayer;
		tile.touchColor = new Color(0.5f, 0.5f, 0.5f);
		var highlighter = tile.GetComponent<TileCollisionHighlighter>();
		highlighter.collisionLayer = 1 << FragmentsLayer;
		highlighter.color = Warning;
		return tile;
	}

	void Frames(int count) {
		for (int i = 0; i < count && !Application.quit; i++) {
			Engine.Frame();
		}
	}

	// One command: a button, slider or toggle by its name, "drag COL ROW COL ROW" or "wait SECONDS"; then two
	// thirds of a second of frames, so that the panels finish moving, and the screen.
	// An empty line only lets the frames run.
	public string Run(string line) {
		// Repeated spaces are dropped; an empty line gives no words and a null command, so only
		// the frames and the screen follow.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var command = words.FirstOrDefault();
		// Every word after the first is parsed as a float before the command is known: a word that
		// is not a number throws FormatException, and a command with no number throws when
		// number[0] is read.
		var number = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
		// Controls are found by object name among shown objects; if two shown objects share a
		// name, the first in GameObject.all wins.
		var control = GameObject.all.FirstOrDefault(o => o.name == command && Shown(o.transform)
			&& (o.GetComponent<Button>() != null || o.GetComponent<Slider>() != null || o.GetComponent<Toggle>() != null));
		var note = "";
		if (command == "wait") {
			// Adding to waited keeps Main's target in step with the frames run here, which move
			// the engine clock ahead by about these seconds. If Time.deltaTime is 0.02, "wait 2"
			// runs 100 frames.
			waited += number[0];
			Frames(Mathf.RoundToInt(number[0] / Time.deltaTime));
		} else if (command == "drag" && game.gameView.activeInHierarchy) {
			Cells();
			// Tiles may have moved, hence Cells first. The drag starts on the front-most tile in
			// the source cell, or at the empty cell's centre, and ends on the target cell's field
			// tile, ignoring any fragment over it; coordinates are truncated, so 2.7 means 2.
			var from = front.TryGetValue(((int)number[0], (int)number[1]), out var grabbed) ? grabbed.position : Cell((int)number[0], (int)number[1]);
			var to = fieldTiles.TryGetValue(((int)number[2], (int)number[3]), out var target) ? target.position : Cell((int)number[2], (int)number[3]);
			EventSystem.Drag(camera, camera.WorldToScreenPoint(from), camera.WorldToScreenPoint(to), 10);
		} else if (control?.GetComponent<Button>() != null) {
			// A button that is not interactable is ignored without a note.
			if (control.GetComponent<Button>().interactable) {
				control.GetComponent<Button>().onClick.Invoke();
			}
		} else if (control?.GetComponent<Slider>() != null) {
			control.GetComponent<Slider>().value = number[0];
		} else if (control?.GetComponent<Toggle>() != null) {
			// A toggle command takes no value; it always flips the toggle.
			control.GetComponent<Toggle>().isOn = !control.GetComponent<Toggle>().isOn;
		} else if (command != null) {
			note = "no such control on the screen: " + line + "\n";
		}
		Frames(20);
		return note + Render();
	}

	/// <summary>
	/// An object is shown only when it and every ancestor are active and none has a zero x or y
	/// scale.
	/// </summary>
	static bool Shown(Transform t) {
		for (; t != null; t = t.parent) {
			if (!t.gameObject.activeSelf || t.localScale.x == 0 || t.localScale.y == 0) {
				return false;
			}
		}
		return true;
	}

	// The visible panels with their labels, then the field as the camera shows it.
	public string Render() {
		var screen = new StringBuilder();
		foreach (Transform panel in canvas) {
			var items = new List<string>();
			Describe(panel, items);
			if (items.Count > 0) {
				screen.AppendLine(panel.gameObject.name + ": " + string.Join(" | ", items));
			}
		}
		// Cells needs a field tile as its reference point, hence the childCount check.
		if (game.gameView.activeInHierarchy && field.tilesContainer.childCount > 0) {
			Cells();
			screen.AppendLine("field of " + field.tilePrefab.GetType().Name);
			// Column headers take two lines, tens above units, with the tens blank below column
			// 10; column 23 shows 2 over 3.
			screen.AppendLine("    " + string.Concat(Enumerable.Range(0, columns).Select(c => c < 10 ? ' ' : (char)('0' + c / 10 % 10))));
			screen.AppendLine("    " + string.Concat(Enumerable.Range(0, columns).Select(c => (char)('0' + c % 10))));
			for (int row = 0; row < rows; row++) {
				screen.AppendLine(row.ToString().PadLeft(3) + " " + string.Concat(Enumerable.Range(0, columns).Select(c => front.TryGetValue((c, row), out var tile) ? Letter(tile) : ' ')));
			}
		}
		return screen.ToString();
	}

	void Describe(Transform t, List<string> items) {
		if (!Shown(t)) {
			return;
		}
		var text = t.GetComponent<Text>();
		var stars = t.GetComponent<StarScoreController>();
		// Buttons, star bars, sliders and toggles give one item each and their children are not
		// visited; any other object adds its own non-empty text and then its children in order.
		if (t.GetComponent<Button>() != null) {
			var label = t.GetComponentsInChildren<Text>()[0].text;
			// A button named "play" labelled "Play" prints "[play]"; one labelled "Start" would
			// print "[play: Start]".
			items.Add(label.ToLower() == t.gameObject.name ? "[" + t.gameObject.name + "]" : "[" + t.gameObject.name + ": " + label + "]");
		} else if (stars != null) {
			items.Add("stars " + stars.fills.Sum(f => f.localScale.x).ToString("0.0", CultureInfo.InvariantCulture) + "/5");
		} else if (t.GetComponent<Slider>() != null) {
			items.Add(t.gameObject.name + " " + t.GetComponent<Slider>().value.ToString(CultureInfo.InvariantCulture));
		} else if (t.GetComponent<Toggle>() != null) {
			items.Add((t.GetComponent<Toggle>().isOn ? "[x] " : "[ ] ") + t.gameObject.name);
		} else {
			if (text != null && text.text != "") {
				items.Add(text.text + (text.color.Equals(Green) ? " (green)" : text.color.Equals(Red) ? " (red)" : ""));
			}
			foreach (Transform child in t) {
				Describe(child, items);
			}
		}
	}

	// Field tiles '.', covered ones '#', a fragment's tiles its letter, a warning-coloured tile '!'.
	char Letter(Transform tile) {
		if (tile.parent == field.tilesContainer) {
			return tile.GetComponent<TileController>().isEmpty ? '.' : '#';
		}
		// A fragment's letter comes from its object's name read as a number, so fragment 2 is C,
		// and a name that is not an integer throws; a Warning-coloured tile shows '!' instead.
		return tile.GetComponent<SpriteRenderer>().color.Equals(Warning) ? '!' : (char)('A' + int.Parse(tile.parent.gameObject.name));
	}

	// Cells of half a tile's width and a tile's height, one tile drawn at the cell of its centre, the front-most one.
	void Cells() {
		var size = field.tilePrefab.GetComponent<BoxCollider2D>().size;
		cellWidth = size.x / 2f;
		cellHeight = size.y;
		var halfHeight = camera.orthographicSize;
		var halfWidth = halfHeight * UnityEngine.Screen.width / UnityEngine.Screen.height;
		var reference = field.tilesContainer.GetChild(0).position;
		// left and top are the cell centres nearest the top-left screen corner on the grid through
		// the first field tile, with the view taken as centred on world x = y = 0. With half-width
		// 8.9, a reference at x 0.3 and cells 0.5 wide, floor(9.2 / 0.5) = 18, so left = 0.3 - 9 =
		// -8.7.
		left = reference.x - Mathf.FloorToInt((reference.x + halfWidth) / cellWidth) * cellWidth;
		top = reference.y + Mathf.FloorToInt((halfHeight - reference.y) / cellHeight) * cellHeight;
		// Continuing the example, columns = floor((8.9 + 8.7) / 0.5) + 1 = 36; rows count the same
		// way from top down to the bottom edge.
		columns = Mathf.FloorToInt((halfWidth - left) / cellWidth) + 1;
		rows = Mathf.FloorToInt((top + halfHeight) / cellHeight) + 1;
		front.Clear();
		fieldTiles.Clear();
		var fragmentTiles = field.fragmentsContainer.ChildrenToArray().SelectMany(fragment => fragment.ChildrenToArray());
		foreach (var tile in field.tilesContainer.ChildrenToArray().Concat(fragmentTiles)) {
			var position = tile.position;
			var cell = CellOf(position);
			if (tile.parent == field.tilesContainer) {
				// For a cell holding several field tiles, the last one listed is kept.
				fieldTiles[cell] = tile;
			}
			// The least z, nearest the camera, wins; on a tie the tile listed first stays, so a
			// field tile beats a fragment tile. Off-screen cells are stored too, but Render only
			// reads those in range.
			if (!front.TryGetValue(cell, out var other) || position.z < other.position.z) {
				front[cell] = tile;
			}
		}
	}

	/// <summary>
	/// Rounds to the nearest centre: x = -8.2 with left -8.7 and width 0.5 gives column 1; rows
	/// count downward from top.
	/// </summary>
	public (int, int) CellOf(Vector3 position) {
		return (Mathf.RoundToInt((position.x - left) / cellWidth), Mathf.RoundToInt((top - position.y) / cellHeight));
	}

	/// <summary>
	/// The inverse of CellOf for whole cells, at z 0; Run aims drags at it when a cell holds no
	/// tile.
	/// </summary>
	Vector3 Cell(int column, int row) {
		return new Vector3(left + column * cellWidth, top - row * cellHeight, 0);
	}
}
