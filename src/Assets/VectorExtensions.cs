/*
 * Extension and helper methods for Unity Vector2 and Vector3. They cover axis setters, unit steps,
 * neighbour enumeration, rounding, comparison, Manhattan distance and float-array conversion.
 * Vectors are structs passed by value, so the setters change only their local copy; callers must
 * use the returned vector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public static class VectorExtensions
{
	/// <summary>
	/// Keeps only the larger-magnitude component, and a tie keeps x: (1,-2) gives (0,-2) and (3,-3)
	/// gives (3,0).
	/// </summary>
	public static Vector2 RoundToLongestAxe(Vector2 vec) {
		
		var ax = Mathf.Abs (vec.x);
		var ay = Mathf.Abs (vec.y);

		var x = ax >= ay ? vec.x : 0;
		var y = ay > ax ? vec.y : 0;

		return new Vector2(x, y);
	}

	/// <summary>
	/// Walks clockwise from the left: left, up-left, up, up-right, right, down-right, down,
	/// down-left. Without diagonals it yields left, up, right, down. Z is unchanged because the
	/// unit steps have zero z.
	/// </summary>
	public static IEnumerable<Vector3> Neighbours(this Vector3 vec, bool withDiagonal = true) {
		var current = vec.Left ();
		yield return current;
		current = current.Up ();
		if (withDiagonal) {
			yield return current;
		}
		current = current.Right ();
		yield return current;
		current = current.Right ();
		if (withDiagonal) {
			yield return current;
		}
		current = current.Down ();
		yield return current;
		current = current.Down ();
		if (withDiagonal) {
			yield return current;
		}
		current = current.Left ();
		yield return current;
		current = current.Left ();
		if (withDiagonal) {
			yield return current;
		}

	}
	/// <summary>
	/// Same clockwise order as the Vector3 overload.
	/// </summary>
	public static IEnumerable<Vector2> Neighbours(this Vector2 vec, bool withDiagonal = true) {
		var current = vec.Left ();
		yield return current;
		current = current.Up ();
		if (withDiagonal) {
			yield return current;
		}
		current = current.Right ();
		yield return current;
		current = current.Right ();
		if (withDiagonal) {
			yield return current;
		}
		current = current.Down ();
		yield return current;
		current = current.Down ();
		if (withDiagonal) {
			yield return current;
		}
		current = current.Left ();
		yield return current;
		current = current.Left ();
		if (withDiagonal) {
			yield return current;
		}

	}

	public static Vector2 SetX(this Vector2 aVec, float aXValue) {
		aVec.x = aXValue;
		return aVec;
	}

	public static Vector2 SetY(this Vector2 aVec, float aYValue) {
		aVec.y = aYValue;
		return aVec;
	}

	/// <summary>
	/// Builds a Vector3 from a Vector2, unlike the Vector3 overload, which replaces z.
	/// </summary>
	public static Vector3 SetZ(this Vector2 vec, float z) {
		return new Vector3 (vec.x, vec.y, z);
	}

	public static Vector3 DeltaZ(this Vector3 vec, float delta) {
		return new Vector3 (vec.x, vec.y, vec.z + delta);
	}

	public static Vector2 ToVector2(this Vector3 vec) {
		return new Vector2 (vec.x, vec.y);
	}

	/// <summary>
	/// Copies x and y from otherVec but keeps this vector's z.
	/// </summary>
	public static Vector3 TakeXYOnly(this Vector3 vec, Vector3 otherVec) {
		vec.x = otherVec.x;
		vec.y = otherVec.y;
		return vec;
	}
	public static Vector3 TakeXYOnly(this Vector3 vec, Vector2 otherVec) {
		vec.x = otherVec.x;
		vec.y = otherVec.y;
		return vec;
	}

	public static Vector3 SetX(this Vector3 aVec, float aXValue) {
		aVec.x = aXValue;
		return aVec;
	}

	public static Vector3 SetY(this Vector3 aVec, float aYValue) {
		aVec.y = aYValue;
		return aVec;
	}

	public static Vector3 addX(this Vector3 vec, float deltaX) {
		vec.x += deltaX;
		return vec;
	}

	public static Vector3 addY(this Vector3 vec, float deltaY) {
		vec.y += deltaY;
		return vec;
	}

	public static Vector3 SetZ(this Vector3 aVec, float aZValue) {
		aVec.z = aZValue;
		return aVec;
	}

	/// <summary>
	/// Mathf.RoundToInt rounds halves to the even integer, so 2.5 becomes 2 and 3.5 becomes 4.
	/// </summary>
	public static Vector3 RoundToInt(this Vector3 vector)
	{
		return new Vector3(Mathf.RoundToInt(vector.x), Mathf.RoundToInt(vector.y), Mathf.RoundToInt(vector.z));
	}

	public static Vector2 RoundToInt(this Vector2 vector)
	{
		return new Vector2(Mathf.RoundToInt(vector.x), Mathf.RoundToInt(vector.y));
	}

	public static Vector2 Left(this Vector2 v)
	{
		return v + Vector2.left;
	}

	public static Vector2 Right(this Vector2 v)
	{
		return v + Vector2.right;
	}

	public static Vector2 Up(this Vector2 v)
	{
		return v + Vector2.up;
	}

	public static Vector2 Down(this Vector2 v)
	{
		return v + Vector2.down;
	}

	public static Vector3 Left(this Vector3 v)
	{
		return v + Vector3.left;
	}

	public static Vector3 Right(this Vector3 v)
	{
		return v + Vector3.right;
	}

	public static Vector3 Up(this Vector3 v)
	{
		return v + Vector3.up;
	}

	public static Vector3 Down(this Vector3 v)
	{
		return v + Vector3.down;
	}

	public static Vector2 NegateY(this Vector2 v)
	{
		return new Vector2(v.x, -v.y);
	}

	/// <summary>
	/// Compares after rounding each axis: (0.4, 1.6) equals (0, 2).
	/// </summary>
	public static bool EqualsRoundToInt(this Vector2 v, Vector2 otherVec) {
		return Mathf.RoundToInt (v.x) == Mathf.RoundToInt (otherVec.x)
			&& Mathf.RoundToInt (v.y) == Mathf.RoundToInt (otherVec.y);
	}

	/// <summary>
	/// Element order is x, y[, z], matching what the Deserialize methods read back.
	/// </summary>
	public static float[] Serialize(this Vector2 v) {
		return new float[]{ v.x, v.y };
	}

	public static float[] Serialize(this Vector3 v) {
		return new float[]{ v.x, v.y, v.z };
	}

	/// <summary>
	/// The array needs at least three elements here and two for DeserializeVector2; extra elements
	/// are ignored.
	/// </summary>
	public static Vector3 DeserializeVector3(float[] data) {
		return new Vector3 (data [0], data [1], data[2]);
	}
	public static Vector2 DeserializeVector2(float[] data) {
		return new Vector2 (data [0], data [1]);
	}

	public static float ManhattenDistance(this Vector2 a, Vector2 b) {
		
		return Mathf.Abs (a.x - b.x) + Mathf.Abs (a.y - b.y);
	}

	/// <summary>
	/// Ignores z: from (0,0,0) to (1,2,5) gives 3.
	/// </summary>
	public static float ManhattenDistance(this Vector3 a, Vector3 b) {
		
		return Mathf.Abs (a.x - b.x) + Mathf.Abs (a.y - b.y);
	}
	/// <summary>
	/// Strict less-than on each axis; a difference of exactly error counts as not equal.
	/// </summary>
	public static bool Approximately(Vector2 a, Vector2 b, float error = 0.01f) {
		return Mathf.Abs (a.x - b.x) < error && Mathf.Abs (a.y - b.y) < error;
	}
}
