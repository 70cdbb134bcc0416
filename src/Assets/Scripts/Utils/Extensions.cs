/*
 * Static extension helpers: random draws from normal and triangular distributions, in-place array
 * shuffling, listing a transform's children, and small Rect operations.
 */
using System;
using UnityEngine;

public static class Extensions {
	
	/// <summary>
	/// Box–Muller transform: two uniform draws become one standard normal value, which is then
	/// scaled by sigma and shifted by mu.
	/// </summary>
	public static double NextGaussian(this System.Random r, double mu = 0, double sigma = 1)
	{
		var u1 = r.NextDouble();
		var u2 = r.NextDouble();

		var rand_std_normal = Math.Sqrt(-2.0 * Math.Log(u1)) *
			Math.Sin(2.0 * Math.PI * u2);

		return mu + sigma * rand_std_normal;
	}

	/// <summary>
	/// Inverse-CDF sampling of a triangular distribution with minimum a, maximum b and mode c; f
	/// below (c-a)/(b-a) falls on the rising side.
	/// </summary>
	public static double NextTriangular(this System.Random r, double a, double b, double c) {
		var f = r.NextDouble ();
		return f < (c - a) / (b - a) ? a + Math.Sqrt(f * (b - a) * (c - a)) : b - Math.Sqrt((1.0 - f) * (b - a) * (b - c));
	}

	/// <summary>
	/// Swaps each position with a random index drawn from the whole array, in place.
	/// </summary>
	public static void Shuffle<T>(this T[] array, System.Random rnd)
	{
		for (var i = 0; i < array.Length; i++)
		{
			var r = rnd.Next(array.Length);
			var tmp = array[r];
			array[r] = array[i];
			array[i] = tmp;
		}
	}

	public static Transform[] ChildrenToArray(this Transform transform) {
		Transform[] res = new Transform[transform.childCount];
		for (int i = 0; i < transform.childCount; i++) {
			res [i] = transform.GetChild (i);
		}
		return res;
	}

	#region Rect extensions
	public static bool IsBiggerAs(this Rect a, Rect b) {
		return a.width >= b.width && a.height >= b.height;
	}

	public static Vector2 PlaceInsideLeftTop(this Rect a, Rect b) {
		return new Vector2(a.xMin - b.xMin, a.yMin - b.yMin);
	}

	/// <summary>
	/// Moves a's left edge right by b's width, narrowing a.
	/// </summary>
	public static Rect MinusWidth(this Rect a, Rect b) {
		a.xMin = a.xMin + b.width;
		return a;
	}
	#endregion
}
