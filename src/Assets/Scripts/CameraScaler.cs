/*
 * Drives an orthographic camera from a half-height setting: ScaleCoroutine sets orthographicSize
 * to visibleHalfHeight, then repeatedly reads this object's RectTransform world corners and
 * converts each one through the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraScaler : MonoBehaviour {
	public Camera camera;
	public float visibleHalfHeight = 5f;

	void Start () {
		
	}

	IEnumerator ScaleCoroutine() {
		var rect = GetComponent<RectTransform> ();
		var corners = new Vector3[4];
		camera.orthographicSize = visibleHalfHeight;
		while (true) {
			rect.GetWorldCorners (corners);
			int count = 0;
			int count2 = 0;
			for (int i = 0; i < corners.Length; i++) {
				var corner = camera.ScreenToWorldPoint (corners [i]);
			}
		}
	}
}
