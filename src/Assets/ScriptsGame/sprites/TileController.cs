/*
 * Base for layout tiles: each frame a tile marks itself covered, and takes touchColor, while a
 * collider on touchLayerMask overlaps its centre. Subclasses only place a tile from its matrix
 * coordinates. CreateFragmentTile clones a tile with this script disabled, for use inside
 * fragments.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class TileController : MonoBehaviour {

	public LayerMask touchLayerMask;
	public Color touchColor;
	public int matrixX;
	public int matrixY;

	private Color normalColor;
	private SpriteRenderer sprite;
	private Collider2D collider;
	public bool isEmpty = true;

	void Awake() {
		collider = GetComponent<Collider2D> ();
		sprite = GetComponent<SpriteRenderer> ();
		normalColor = sprite.color;
	}

	void Update() {
		isEmpty = Physics2D.OverlapPoint (transform.position, touchLayerMask.value) == null;
		if (!isEmpty) {
			sprite.color = touchColor;
		} else {
			sprite.color = normalColor;
		}
	}

	public SpriteRenderer CreateFragmentTile () {
		var go = Instantiate (this.gameObject);
		go.GetComponent<TileController> ().enabled = false;
		return go.GetComponent<SpriteRenderer> ();
	}

	public void SetMatrixPosition(int x, int y) {
		matrixX = x;
		matrixY = y;
		SetMatrixPositionImpl (x, y);
	}
	protected abstract void SetMatrixPositionImpl(int x, int y);
}
