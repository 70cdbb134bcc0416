/*
 * Runs the game session. GameState holds the saved progress: recent level times, completed count,
 * seed, and the chosen fragments and matrix size. GameController loads it from PlayerPrefs as JSON
 * at Start, saves it after each change, and connects the timer, tile field, ad manager and
 * dialogs. Play builds a level from the stored seed and resumes the timer from currentLevelTime. A
 * finished drag calls CheckLevelCompleted, which records the time, advances the seed and shows the
 * summary dialog. ShowMainMenu pauses the timer and stores its elapsed time, so a later Play
 * continues the same level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

[Serializable]
public class GameState {

	/// <summary>
	/// Newest time first; CompleteLevel keeps at most ten entries, so averages cover only the last
	/// ten completions.
	/// </summary>
	public List<float> levelTimes = new List<float> ();
	public int completedLevels;
	public float currentLevelTime;
	public int seed;

	public float fragments;
	public float matrixSize;

	/// <summary>
	/// Index 0 is the most recent completion because CompleteLevel inserts at the front; returns 0
	/// when no level has been completed.
	/// </summary>
	public float LastLevelTime {
		get {
			return levelTimes.Count < 1 ? 0f : levelTimes [0];
		}
	}

	/// <summary>
	/// Mean of the stored times, so 20 and 30 give 25; the empty check returns 0 because LINQ
	/// Average throws on an empty sequence.
	/// </summary>
	public float CurrentPhaseAverageTime {
		get {
			if (levelTimes.Count < 1) {
				return 0f;
			}
			return levelTimes.Average (t => {
				return t;
			});
		}
	}

	/// <summary>
	/// The next seed is the first value drawn from a Random seeded with the current one, so the
	/// seed sequence is deterministic; no completion is recorded.
	/// </summary>
	public void SkipLevel() {
		currentLevelTime = 0;
		seed = new System.Random (seed).Next ();
	}

	/// <summary>
	/// With ten stored times, the new one is inserted at index 0 and trimming from index 10 drops
	/// the oldest.
	/// </summary>
	public void CompleteLevel(float timeSeconds) {
		levelTimes.Insert (0, timeSeconds);
		if (levelTimes.Count > 10) {
			levelTimes.RemoveRange (10, levelTimes.Count - 10);
		}
		completedLevels++;
		seed = new System.Random (seed).Next ();
		currentLevelTime = 0f;
	}
}

public class GameController : MonoBehaviour {

	public static GameController Instance;
	public TimeCounter timer;
	public StatsViewController statsView;
	public Scaler mainMenuView;
	public LevelCompletedDialogController levelCompletedDialog;
	public SkipLevelDialogController skipLevelDialog;
	public Button skipLevelButton;
	public GameObject phaseCompletedDialog;

	public AdManager adManager;

	GameState gameState;
	public TilesLayoutFieldController tilesField;
	public GameObject gameView;

	/// <summary>
	/// Instance is set in Awake, before any Start runs, so later callbacks such as tile drags can
	/// reach this controller.
	/// </summary>
	void Awake() {
		Application.targetFrameRate = 30;
		Instance = this;
	}

	void Start() {
		LoadGameState ();
		ShowMainMenu ();

		Analytics.CustomEvent("Start", new Dictionary<string, object>
			{
				{ "levels", gameState.completedLevels },
			}
		);
	}

	/// <summary>
	/// Polls only on every 60th frame, about every two seconds at the 30 fps target; the skip
	/// button is shown only while a rewarded video is loaded.
	/// </summary>
	void Update() {
		if (Time.frameCount % 60 == 0) {
			skipLevelButton.gameObject.SetActive (adManager.IsRewadVideoLoaded);
		}
	}

	public void ExitGame ()
	{
		Application.Quit ();
	}
		
	public void SaveGameState() {
		PlayerPrefs.SetString("GameState", JsonUtility.ToJson(gameState));
	}

	/// <summary>
	/// Falls back to a fresh GameState when nothing is stored, the stored string is empty, parsing
	/// throws, or parsing yields null.
	/// </summary>
	public void LoadGameState() {
		string json = PlayerPrefs.GetString("GameState", null);
		if (json == null || string.Empty.Equals (json)) {
			gameState = new GameState ();
			return;
		}
		print (json);
		try {
			this.gameState = JsonUtility.FromJson<GameState>(json);
		} catch (Exception ex) {
			print (ex);
		}
		if (gameState == null) {
			gameState = new GameState ();
		}
	}
		
	#region Complete level

	/// <summary>
	/// Called after each drag ends; the level completes only once the tile field reports that all
	/// tiles are covered.
	/// </summary>
	public void CheckLevelCompleted() {
		bool allTilesCovered = tilesField.CheckAllTilesCovered ();
		if (allTilesCovered) {
			CompleteCurrentLevel ();
		}
	}

	void CompleteCurrentLevel () {
		// The time is read before StopTimer because StopCountdown resets elapsedTime to zero.
		float time = timer.elapsedTime;
		StopTimer ();
		gameState.CompleteLevel (time);
		SaveGameState ();
		ShowLevelCompletedDialog ();
	}

	void ShowLevelCompletedDialog() {
		Analytics.CustomEvent("LevelComplete", new Dictionary<string, object>
			{
				{ "matrixSize", gameState.matrixSize },
				{ "fragments", gameState.fragments },
				{ "time", gameState.LastLevelTime },
			}
		);
		levelCompletedDialog.GetComponent<IRectTransformAnimator>().Show();
		// The average is taken after the new time was inserted, so it includes this level.
		levelCompletedDialog.ShowLastLevelSummary (gameState.CurrentPhaseAverageTime, gameState.LastLevelTime, timer.starScore.score, gameState.completedLevels);
	}

	public void CloseLevelCompleteDialog() {
		// Hiding the dialog and calling Play are passed as the callback to
		// ShowInterstitialIfPossible rather than run directly.
		adManager.ShowInterstitialIfPossible (()=>{
			levelCompletedDialog.GetComponent<IRectTransformAnimator>().Hide();
			Play ();
		});
	}

	void ShowPhaseCompletedDialog() {
		phaseCompletedDialog.GetComponent<IRectTransformAnimator>().Show();
		phaseCompletedDialog.GetComponent<AudioSource> ().Play ();
	}
	#endregion

	#region Timer
	void PauseTimer(bool pause) {
		timer.pause = pause;
	}
	void StopTimer() {
		timer.StopCountdown ();
	}
	#endregion

	#region Skip fragment

	public void SkipLevelWithRewardedVideo() {
		// Skips only when a rewarded video is loaded, and passes SkipLevel as the callback to
		// ShowRewardVideo.
		if (adManager.IsRewadVideoLoaded) {
			adManager.ShowRewardVideo (SkipLevel);
		}
	}

	/// <summary>
	/// Unlike completion, no time is recorded, but the seed still advances, so the next Play gets a
	/// different seed.
	/// </summary>
	public void SkipLevel() {
		skipLevelDialog.GetComponent<IRectTransformAnimator>().Show();
		tilesField.MoveFragmentsToOriginalPosition ();
		StopTimer ();
		gameState.SkipLevel ();
		SaveGameState ();
	}
		
	#endregion

	float GetAverageTime() {
		return gameState.CurrentPhaseAverageTime;
	}

	public void Play() {
		gameView.SetActive (true);
		// When the fragment or matrix settings differ from the stored ones, the new values are
		// saved and the timer is stopped. The same seed is passed on each Play until a completion
		// or a skip changes it.
		if (SettingsController.Fragments != this.gameState.fragments 
			|| SettingsController.MatrixSize != this.gameState.matrixSize) {
			this.gameState.fragments = SettingsController.Fragments;
			this.gameState.matrixSize = SettingsController.MatrixSize;
			SaveGameState ();
			StopTimer ();
		} 
		adManager.LoadInterstitial();
		float averageTime = GetAverageTime ();
		tilesField.StartLevel (new System.Random (gameState.seed));
		timer.StartCountdown (gameState.currentLevelTime, averageTime);
		mainMenuView.Hide();
	}

	public void ShowMainMenu () {
		gameView.SetActive (false);
		mainMenuView.Show();
		PauseTimer (true);
		// Stores the paused timer's elapsed time before saving, so the next Play resumes the level
		// from it.
		gameState.currentLevelTime = timer.elapsedTime;
		SaveGameState ();
	}

	public void ShowGameStats() {
		statsView.ShowState (gameState);
		statsView.GetComponent<IRectTransformAnimator> ().Show ();
	}
}
