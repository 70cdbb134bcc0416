/*
 * Places each tile at its integer matrix coordinates.
 */
using UnityEngine;

public class RectTileController : TileController {
	
	protected override void SetMatrixPositionImpl(int x, int y) {
		transform.localPosition = new Vector3 (x, y, 0f);
	}
}
