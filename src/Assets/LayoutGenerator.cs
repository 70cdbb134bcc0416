/*
 * Splits a square grid of fieldEdgeSize × fieldEdgeSize cells into a given number of connected
 * fragments. The flat cell array is row-major. Each group is numbered 1..pieces, and 0 marks an
 * unclaimed cell. Each group starts from a random seed cell in its own band of indices. Groups
 * then take turns growing by one adjacent free cell until no group can grow. The result is one
 * array per group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LayoutGenerator
{
	/// <summary>
	/// Overwritten by GenerateLayout with the next value from its own generator, so repeated calls
	/// on one instance give different but reproducible layouts.
	/// </summary>
	public int seed;
	private System.Random rnd;
	private int edgeLength;
	private Func<int[], int, int>[] functions;

	public LayoutGenerator ()
	{
	}

	public int[][] GenerateLayout (int fieldEdgeSize, int pieces) {
		functions = new Func<int[], int, int>[] { GrowDown, GrowUp, GrowLeft, GrowRight };

		edgeLength = fieldEdgeSize;
		rnd = new System.Random (seed);
		seed = rnd.Next();
		var arr = new int[fieldEdgeSize * fieldEdgeSize];
		GenerateFragments (arr, pieces);
		return SeparateGroups (arr, pieces);
	}

	/// <summary>
	/// Each returned array has the full grid length and holds i+1 only at group i's cells, zero
	/// elsewhere.
	/// </summary>
	int[][] SeparateGroups (int[] arr, int pieces) {
		var groups = new int[pieces][];

		for (int i  = 0; i < pieces; i++) {

			var groupArr = new int[arr.Length];
			groups [i] = groupArr;

			for (int j = 0; j < arr.Length; j++) {
			
				if (arr [j] == i + 1) {
					groupArr [j] = arr [j];
				}
			}
		}

		return groups;
	}

	private int GrowDown(int[] arr, int i) {
		var i2 = i + edgeLength;
		if (AddEmptyCellToGroup (arr, i, i2)) {
			return i2;
		}

		return i;
	}

	private int GrowUp(int[] arr, int i) {
		var i2 = i - edgeLength;
		if (AddEmptyCellToGroup (arr, i, i2)) {
			return i2;
		}

		return i;
	}

	private int GrowRight(int[] arr, int i) {
		var i2 = i + 1;
		// Stops wrapping to the next row. With edge 4, i=3 gives i2=4, and 3/4=0 differs from
		// 4/4=1, so the move is blocked.
		if (i / edgeLength != i2 / edgeLength) {
			return i;
		}

		if (AddEmptyCellToGroup(arr, i, i2)) {
			return i2;
		}

		return i;
	}

	private int GrowLeft(int[] arr, int i) {
		var i2 = i - 1;
		// For i=0, i2=-1 and integer division gives 0 for both, so this check passes;
		// AddEmptyCellToGroup's bounds test rejects it instead.
		if (i / edgeLength != i2 / edgeLength) {
			return i;
		}

		if (AddEmptyCellToGroup (arr, i, i2)) {
			return i2;
		}

		return i;
	}

	/// <summary>
	/// Claims i2 for i1's group only when i2 is inside the grid and unclaimed.
	/// </summary>
	private bool AddEmptyCellToGroup(int[] arr, int i1, int i2) {

		if (i2 < 0 || i2 >= arr.Length || arr [i2] == arr [i1]) {
			return false;
		}

		if (arr [i2] == 0) {
			arr [i2] = arr [i1];
			return true;
		}

		return false;
	}

	private void GenerateFragments (int[] arr, int howMuch) {
		// With 64 cells and 6 pieces the band is 64/6-1=9, so seeds fall in [0,9), [9,18), and so
		// on. The bands never overlap, so no two seeds share a cell.
		var groupMinSize = (arr.Length / howMuch) - 1;

		var color = 0;

		var colors = new List<List<int>> ();
		for (int i = 0; i < howMuch; i++) {
			var pos = rnd.Next (i * groupMinSize, (i + 1) * groupMinSize);
			arr [pos] = ++color;
			colors.Add (new List<int> { pos }); 
		}

		int round = 0;
		bool noMoreGrow = true;
		// Keeps looping while any group grew in the previous round, capped at 1000 rounds.
		while (noMoreGrow && round++ < 1000) {
			noMoreGrow = false;
		
			foreach (var group in colors) {
				if (GrowGroupByOne (arr, group)) {
					noMoreGrow = true;
				}	
			}
		}
		Debug.Log ("Fragments generating rounds: " + round);
	}

	/// <summary>
	/// Tries the group's cells from oldest to newest in a rnd-shuffled direction order. It returns
	/// right after Add, so the list is never modified mid-enumeration.
	/// </summary>
	private bool GrowGroupByOne(int[] matrix, List<int> group) {
		
		functions.Shuffle (rnd);

		foreach (var item in group) {
			foreach (var fnc in functions) {
				var newelem = fnc (matrix, item);
				if (newelem != item) {
					group.Add (newelem);
					return true;
				}
			}
		}

		return false;
	}

}
