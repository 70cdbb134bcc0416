/*
 * Builds each level. StartLevel picks one tile shape from the enabled settings and rebuilds the
 * grid of tiles. It then asks LayoutGenerator, seeded from the caller's rnd, to partition that
 * grid into fragments. Each fragment becomes a coloured movable piece made of the matching tiles.
 * The pieces are then spread in three rows above, below and across the field. _tiles is filled by
 * CreateMatrix and read by GenerateFragments and CheckAllTilesCovered, so StartLevel must run
 * before those.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TilesLayoutFieldController : MonoBehaviour {

	public List<Color> fragmentColors;
	public MovableTileController fragmentPrefab;

	public Camera camera;
	public TileController tilePrefab;
	public List<TileController> tilePrefabs;

	public TileController hexagon;
	public TileController rectangle;
	public TileController triangle;

	public Transform tilesContainer;
	public Transform fragmentsContainer;

	/// <summary>
	/// Row-major, index y*size+x, the same indexing LayoutGenerator uses for its group arrays.
	/// </summary>
	TileController[] _tiles;
	// Use this for initialization
	void Start () {
	}

	public bool CheckAllTilesCovered() {
		for (var i = 0; i < _tiles.Length; i++) {
			if (_tiles [i].isEmpty) {
				return false;
			}
		}
		return true;
	}

	public void StartLevel(System.Random rnd) {
		tilePrefabs = new List<TileController> ();
		if (SettingsController.IsHexagonEnabled) {
			tilePrefabs.Add (hexagon);
		} 
		if (SettingsController.IsRectangleEnabled) {
			tilePrefabs.Add (rectangle);
		}
		if (SettingsController.IsTriangleEnabled) {
			tilePrefabs.Add (triangle);
		}
		// Guarantees a shape even if every setting is off.
		if (tilePrefabs.Count < 1) {
			tilePrefabs.Add (rectangle);
		}
		tilePrefab = tilePrefabs [rnd.Next (0, tilePrefabs.Count)];

		var matrixSize = Mathf.RoundToInt (SettingsController.MatrixSize);
		// A stored size of 3.4 rounds to 3 and is raised to 4.
		matrixSize = System.Math.Max (4, matrixSize);
		var fragments = Mathf.RoundToInt (SettingsController.Fragments);
		GenerateFragments (rnd, matrixSize, fragments);
		ShuffleFragments (rnd, matrixSize);
	}

	void GenerateFragments(System.Random rnd, int matrixSize, int fragments) {
		CreateMatrix (matrixSize);

		foreach (var item in fragmentsContainer.GetComponentsInChildren<MovableTileController>()) {
			Destroy (item.gameObject);
		}
		// Destroy takes effect at frame end. Detaching now keeps old fragments out of the child
		// enumeration done later in the same call.
		fragmentsContainer.DetachChildren ();

		// Size 8 gives 8 + 8/3 ≈ 10.67 world units of half-height, leaving room for fragment rows.
		camera.orthographicSize = matrixSize + matrixSize / 3f;

		var generator = new LayoutGenerator ();
		generator.seed = rnd.Next ();
		var frgs = generator.GenerateLayout (matrixSize, fragments);
		for (var i = 0; i < frgs.Length; i++) {

			// fragmentColors needs at least one entry per fragment.
			var color = fragmentColors [i];

			var fragment = Instantiate (fragmentPrefab.gameObject).GetComponent<MovableTileController>();
			fragment.color = color;
			fragment.gameObject.name = "" + i;
			var tiles = new List<TileController> ();
			var group = frgs [i];
			// Index j in the group array is the same cell as _tiles[j], so non-zero entries pick
			// that fragment's tiles.
			for (int j = 0; j < group.Length; j++) {
				if (group[j] > 0) {
					tiles.Add (_tiles [j]);
				}
			}

			fragment.InitFragmentTiles (tiles);
			fragment.transform.SetParent (fragmentsContainer, false);
			// Recorded after parenting so it reflects the fragment's placed world position.
			fragment.origPos = fragment.transform.position;
		}
	}

	public void MoveFragmentsToOriginalPosition() {
		foreach (var frag in fragmentsContainer.GetComponentsInChildren<MovableTileController>()) {
			frag.MoveToOriginalPosition ();
		}
	}

	/// <summary>
	/// Linear scan of the container's tiles; returns null when no tile has those coordinates.
	/// </summary>
	TileController FindTileInMatrix(int x, int y) {
		
		foreach (var tile in tilesContainer.GetComponentsInChildren<TileController>()) {
			if (tile.matrixX == x && tile.matrixY == y) {
				return tile;
			}
		}
		return null;
	}

	void ShuffleFragments(System.Random rnd, int matrixSize) {
		var fragments = fragmentsContainer.ChildrenToArray ();
		fragments.Shuffle (rnd);
		
		var group0 = new List<MovableTileController> ();
		var group1 = new List<MovableTileController> ();
		var group2 = new List<MovableTileController> ();

		float group0Width = 0f;
		float group1Width = 0f;
		float group2Width = 0f;

		foreach (var fragment in fragments) {
			var frag = fragment.GetComponent<MovableTileController> ();
			var bounds = frag.bounds;

			// Greedy width balancing. With all widths 0, the first fragment goes to group1, the
			// second to group2 and the third to group0; after that, each goes to whichever test
			// matches first.
			if (group1Width <= group0Width) {
				group1.Add (frag);
				group1Width += bounds.size.x;
				continue;
			} else if (group0Width < group2Width) {
				group0.Add (frag);
				group0Width += bounds.size.x;
				continue;
			} else {
				group2.Add (frag);
				group2Width += bounds.size.x;
				continue;
			}
		}

		// Rows sit at y=matrixSize, y=-matrixSize and y=0, in world units.
		LayoutGroup (group0, matrixSize);
		LayoutGroup (group1, -matrixSize);
		LayoutGroup (group2, 0);
	}

	void LayoutGroup(List<MovableTileController> fragments, float yCenter) {
		
		// scale is pixels per world unit. A 1080×1920 screen with orthographic size 10 gives 96,
		// so fieldWidth = 11.25 - 0.5 = 10.75. Leftover width is split evenly between neighbouring
		// fragments.
		var scale = Screen.height / (camera.orthographicSize * 2);
		var fieldWidth = Screen.width / scale - 0.5f;

		var minWidth = fragments.Sum (v => v.bounds.size.x);

		var space = (fieldWidth - minWidth) / (fragments.Count - 1);
		var minX = -fieldWidth / 2;
		foreach (var fragment in fragments) {
			// Steps half a width to reach the centre, then the other half plus the gap to reach
			// the next left edge.
			minX += fragment.bounds.extents.x;
			fragment.MoveWithCenterTo (new Vector3 (minX, yCenter, 0));
			minX += fragment.bounds.extents.x + space;
		}
	}
	/// <summary>
	/// Uses tilePrefab, so StartLevel must choose it first.
	/// </summary>
	void CreateMatrix(int size) {
		_tiles = new TileController[size * size];
		foreach (Transform item in tilesContainer) {
			Destroy (item.gameObject);
		}
		tilesContainer.DetachChildren ();

		for (int y = 0; y < size; y++) {
			for (int x = 0; x < size; x++) {
				var tile = Instantiate (tilePrefab.gameObject).GetComponent<TileController> ();
				_tiles [y * size + x] = tile;
				tile.gameObject.layer = tilesContainer.gameObject.layer;
				tile.SetMatrixPosition (x, y);
				tile.transform.SetParent (tilesContainer, false);
				tile.gameObject.name = x + ":" + y;
			}
		}
		CenterBasedOnTiles ();
		// Aligns the fragments container's X and Y with the tile grid while keeping its own Z
		// depth.
		fragmentsContainer.transform.position =
			tilesContainer.transform.position.SetZ(fragmentsContainer.transform.position.z);
	}

	void CenterBasedOnTiles() {
		tilesContainer.GetComponent<ColiderBounds> ().CenterOnColliders ();
	}
}
