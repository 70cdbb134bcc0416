/*
 * Animates a RectTransform's scale to show or hide it. Hide collapses only X when scaleY is off,
 * only Y when scaleX is off, and both when both are on. Each call stops any running animation
 * first.
 */
using UnityEngine;
using System.Collections;

public class Scaler : MonoBehaviour, IRectTransformAnimator {

	public float scaleTime = 0.5f;

	public bool scaleY;

	public bool scaleX = true;

	public void Hide() {
		StopAllCoroutines ();
		Vector3 hideScale = Vector3.zero;
		if (!scaleY) {
			hideScale = Vector3.up;
		} else if (!scaleX) {
			hideScale = Vector3.right;
		}
		StartCoroutine(Scale(hideScale));
	}

	public void Show() {
		StopAllCoroutines ();
		StartCoroutine(Scale(Vector3.one));
	}

	IEnumerator Scale(Vector3 targetScale) {
		var trans = GetComponent<RectTransform> ();
		var startTime = Time.time;
		while (Time.time - startTime < scaleTime) {
			// Lerps from the current scale rather than the start scale, so motion eases out. The
			// final assignment snaps exactly to the target.
			trans.localScale = Vector3.Lerp (trans.localScale, targetScale, (Time.time - startTime)/scaleTime);
			yield return null;
		}
		trans.localScale = targetScale;
	}
}
