/*
 * Measures how many screen pixels one world unit spans horizontally, by projecting the world point
 * at the screen origin and a point one unit to its right.
 */
using UnityEngine;

public static class CameraUtils {
	
	public static float PixelsPerWorldUnit(this Camera camera) {
		var leftTop = camera.ScreenToWorldPoint (Vector3.zero);
		var origin = camera.WorldToScreenPoint (leftTop);
		var newOrigin = leftTop + Vector3.right;
		var pixelOrigin = camera.WorldToScreenPoint (newOrigin);
		return Mathf.Abs(origin.x - pixelOrigin.x);
	}
}
