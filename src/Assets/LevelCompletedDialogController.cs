/*
 * Fills the level-complete dialog with formatted times, score and level number, and plays its
 * sound. For example, 5.5 shows as "05.5". A level time equal to the average gets the fail colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCompletedDialogController : MonoBehaviour {

	public Color colorFail;
	public Color colorSuccess;

	public Text averageTime;
	public Text levelTime;
	public StarScoreController levelScore;
	public Text level;

	public void ShowLastLevelSummary(float averageTime, float levelTime, float levelScore, int level) {

		this.averageTime.text = averageTime.ToString ("00.0");
		this.levelTime.text = levelTime.ToString ("00.0");
		this.levelTime.color = levelTime < averageTime ? colorSuccess : colorFail;

		this.levelScore.score = levelScore;

		this.level.text = level.ToString ();

		GetComponent<AudioSource> ().Play ();
	}
}
