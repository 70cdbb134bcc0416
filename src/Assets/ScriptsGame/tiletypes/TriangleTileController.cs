/*
 * Triangles sit 0.9 apart in x; tiles with an odd x+y are flipped by setting the y scale to -1.
 */
using UnityEngine;

public class TriangleTileController : TileController {
	protected override void SetMatrixPositionImpl(int x, int y) {
		transform.localPosition = new Vector3 (x * 0.9f, y, 0f);
		if ((y + x) % 2 > 0) {
			transform.localScale = transform.localScale.SetY (-1);
		}
	}

}
