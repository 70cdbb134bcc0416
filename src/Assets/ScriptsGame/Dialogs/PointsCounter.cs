/*
 * Animates a number label from startPoints to startPoints plus delta over deltaDuration seconds,
 * updating about every 0.1 seconds; a new ShowPoints call first stops the running animation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PointsCounter : MonoBehaviour {
	public Text label;
	public float deltaDuration;
	IEnumerator _coroutine;
	public void ShowPoints(int startPoints, int delta) {
		if (_coroutine != null) {
			StopCoroutine (_coroutine);
		}
		_coroutine = StartDeltaCounter(startPoints, delta);
		StartCoroutine(_coroutine);
	}
	
	IEnumerator StartDeltaCounter(int startPoints, int delta) {
		label.text = startPoints.ToString();
		float startTime = Time.time;
		float timeElapsed = 0f;
		// With delta 100 over 1 second the label steps roughly 0, 10, 20 and so on; the line after
		// the loop sets exactly start plus 100, whatever the rounding.
		while (timeElapsed < deltaDuration) {
			timeElapsed = (Time.time - startTime);
			float t = timeElapsed / deltaDuration;
			int deltaPoints = Mathf.RoundToInt(Mathf.Lerp(0, delta, t));
			label.text = (startPoints + deltaPoints).ToString();
			yield return new WaitForSeconds(0.1f);
		}
		label.text = (startPoints + delta).ToString();
	}
}
