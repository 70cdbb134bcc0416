using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows score, from 0 to 1, as a row of fill bars, refreshed every 0.1 seconds while enabled;
/// TimeCounter writes the score.
/// </summary>
public class StarScoreController : MonoBehaviour {

	public Color bestColor;
	public Color worstColor;
	public RectTransform[] fills;
	public float score = 1f;

	void OnEnable() {
		StartCoroutine (ScoreCoroutine ());
	}

	void OnDisable() {
		StopAllCoroutines ();
	}

	IEnumerator ScoreCoroutine() {
		while (true) {
			ShowScore (score);
			yield return new WaitForSeconds (0.1f);
		}
	}

	/// <summary>
	/// Score 0.5 becomes 2.495, so two bars are full, the third is scaled to 0.495 and the rest are
	/// empty; multiplying by 4.99 keeps quantity at most 4.
	/// </summary>
	void ShowScore(float score) {
		var color = Color.Lerp(worstColor, bestColor, score);
		score = Mathf.Clamp01 (score) * 4.99f;
		int quantity = Mathf.FloorToInt (score);
		for (int i = 0; i < fills.Length; i++) {
			var scale = (i < quantity) ? 1f : 0f;
			fills [i].localScale = new Vector3 (scale, 1, 1);
			fills [i].GetComponent<Image>().color = color;
		}
		float partScale = score - quantity;
		quantity = System.Math.Max (0, quantity);
		if (quantity < fills.Length) {
			fills[quantity].localScale = new Vector3 (partScale, 1, 1);
		}
	}
}
