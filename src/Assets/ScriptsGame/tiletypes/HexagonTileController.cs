/*
 * Hexagon rows sit 0.83 apart, with odd rows shifted 0.625 right.
 */
using UnityEngine;

public class HexagonTileController : TileController {
	protected override void SetMatrixPositionImpl(int x, int y) {
		transform.localPosition = new Vector3 (x * 1.25f + (y%2 > 0 ? 0.625f : 0f), y * 0.83f, 0f);
	}
}
