/*
 * Rotated grid: (1,0) lands at (0.5,-0.5) and (1,1) at (1,0).
 */
using UnityEngine;

public class DiamondTileController : TileController {
	
	protected override void SetMatrixPositionImpl(int x, int y) {
		transform.localPosition = new Vector3 (x * 0.5f + y*0.5f, y*0.5f - x* 0.5f, 0f);
	}
	
}
