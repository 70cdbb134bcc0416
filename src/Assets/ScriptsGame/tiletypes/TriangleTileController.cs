using UnityEngine;

public class TriangleTileController : TileController {
	protected override void SetMatrixPositionImpl(int x, int y) {
		Vector3 pos = new Vector3 (x * 0.9f, y, 0f);
		transform.localPosition = pos;
		if ((y + x) % 2 > 0) {
			transform.localScale = transform.localScale.SetY (-1);
		}
	}

}
