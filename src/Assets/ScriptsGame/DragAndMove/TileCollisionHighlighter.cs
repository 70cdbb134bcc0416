/*
 * Recolors this sprite while another collider on collisionLayer overlaps its position, and
 * restores the original color once no overlap remains.
 */
using UnityEngine;

public class TileCollisionHighlighter : MonoBehaviour {
	
	public LayerMask collisionLayer;
	public Color color;
	bool _colorChanged = false;
	Color _origColor;
	Collider2D _collider;
	Collider2D[] _result = null;
    // Use this for initialization
    void Start () {
		_collider = GetComponent<Collider2D> ();
		_result = new Collider2D[4];
	}

    // Update is called once per frame
    void Update () {
		// Up to four hits go into a reused buffer; minDepth is this object's z, so only colliders
		// at that depth or deeper count.
		int count = Physics2D.OverlapPointNonAlloc (transform.position, _result, collisionLayer.value, transform.position.z);
		bool hasCollisions = false;
		for (int i = 0; i < count; i++) {
			// This object's own collider does not count as a collision.
			if (_result [i] != _collider) {
				hasCollisions = true;
				break;
			}
		}
		if (hasCollisions) {
			// The original color is captured only on the switch, so later frames do not overwrite
			// it with the highlight color.
			if (!_colorChanged) {
				var spriteRenderer = GetComponent<SpriteRenderer> ();
				this._origColor = spriteRenderer.color;
				spriteRenderer.color = this.color;
				_colorChanged = true;
			}
		} else {
			if (_colorChanged) {
				var spriteRenderer = GetComponent<SpriteRenderer> ();
				spriteRenderer.color = this._origColor;
				_colorChanged = false;
			}
		}
	}
}
