/*
 * Level stopwatch: StartCountdown resumes from a given time and runs a coroutine that adds game
 * time every 0.1 seconds unless paused. Each tick colors the label against the average time and
 * updates the star score.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimeCounter : MonoBehaviour {

	public Color colorGood;
	public Color colorBad;
	public Text labelElapsedTime;
	public Text remainTime;
	public StarScoreController starScore; 

	public float elapsedTime;
	public bool pause;
	IEnumerator _coroutine = null;

	public void StartCountdown(float startTime, float averageTime) {
		StopCountdown ();
		elapsedTime = 0f;
		pause = false;
		elapsedTime = startTime;
		_coroutine = TimerCoroutine(averageTime);
		StartCoroutine (_coroutine);
	}

	/// <summary>
	/// Resets elapsedTime, so callers that need the time must read it before stopping.
	/// </summary>
	public void StopCountdown() {
		pause = true;
		elapsedTime = 0f;
		if (_coroutine != null) {
			StopCoroutine (_coroutine);
		}
	}
	IEnumerator TimerCoroutine(float averageTime) {
		float prevTime = Time.time;
		remainTime.text = averageTime.ToString("00.0");
		while (true) {
			if (!pause) {
				elapsedTime += (Time.time - prevTime);
				labelElapsedTime.text = elapsedTime.ToString ("000.0");
				var diff = averageTime - elapsedTime;
				labelElapsedTime.color = diff >= 0 ? colorGood : colorBad;
				UpdateStarScore (elapsedTime, averageTime);
			}
			// prevTime advances even while paused, so paused intervals are never counted later.
			prevTime = Time.time;
			yield return new WaitForSecondsRealtime (0.1f);
		}		
	}

	/// <summary>
	/// Maps the time to a 0 to 1 score: 1 at half the average or faster, 0.5 at the average, 0 at
	/// twice the average or slower. With average 20 and elapsed 15 the score is 0.5 + 0.25 = 0.75.
	/// Averages below 1 second leave the score unchanged.
	/// </summary>
	void UpdateStarScore(float elapsedTime, float averageTime) {
		if (averageTime < 1) {
			return;
		}
		float diff = 0f;
		if (elapsedTime < averageTime) {
			diff = (averageTime - elapsedTime) / (averageTime / 2f) * 0.5f;
			diff = Mathf.Min(0.5f, diff);
		} else {
			diff = (elapsedTime - averageTime) / (averageTime) * (-0.5f);
			diff = Mathf.Max (-0.5f, diff);
		}
		starScore.score = 0.5f + diff;
	}
}
