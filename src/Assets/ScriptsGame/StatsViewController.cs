/*
 * Fills the stats screen from a GameState: total completed levels, the average recent time, and
 * one line per stored level time.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsViewController : MonoBehaviour {
	public Color colorFail;
	public Color colorSuccess;
	public Text totalLevels;
	public Text phase;
	public Text levels;
	public Text time;
	public Text[] levelTimes;
	public string timeFormat = "00.0";

	public void ShowState(GameState state) {
		totalLevels.text = state.completedLevels.ToString ();
		var ave = state.CurrentPhaseAverageTime;
		time.text = ave.ToString (timeFormat);
		// Times at or below the average get colorSuccess, slower ones colorFail; slots beyond the
		// stored times show a placeholder.
		for (int i = 0; i < levelTimes.Length; i++) {
			if (state.levelTimes.Count > i) {
				levelTimes [i].text = (i + 1) + ": " + state.levelTimes [i].ToString(timeFormat);
				levelTimes [i].color = (state.levelTimes [i] <= ave) ? colorSuccess : colorFail;
			} else {
				levelTimes [i].text = (i + 1) + ": --.-";
				levelTimes [i].color = colorSuccess;
			}
		}
	}

}
