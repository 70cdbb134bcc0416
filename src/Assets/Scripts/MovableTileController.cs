/*
 * A draggable fragment built from copies of tiles: InitFragmentTiles clones each given tile into a
 * child and records the start position. During a drag the fragment is shifted by -20 in z and
 * moved by the pointer delta, converted to world units. On release z is restored, the grabbed tile
 * is snapped onto the layout tile under it, and the GameController checks for completion.
 * MoveToOriginalPosition glides the fragment back to its recorded start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class MovableTileController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	
	public AudioSource snapAudio;
	public LayerMask layoutTilesMask;
	public Color color;
	public Vector3 dragPoint;
	/// <summary>
	/// The child tile hit by the pointer when the drag began; it is null outside a drag, which
	/// turns OnDrag and snapping into no-ops.
	/// </summary>
	public GameObject currentDragObject;

	private Bounds _bounds;
	public Vector3 origPos;

	/// <summary>
	/// Recomputed on each read: starts from the first child collider's bounds and grows to enclose
	/// all of them; with no colliders it is a zero-size box at the fragment's position.
	/// </summary>
	public Bounds bounds {
		get {
			bool firstWasWritten = false;
			_bounds = new Bounds (transform.position, Vector3.zero);
			var colliders = GetComponentsInChildren<Collider2D> ();
			foreach (var collider in colliders) {
				if (!firstWasWritten) {
					_bounds = collider.bounds;
					firstWasWritten = true;
				}
				var colliderBounds = collider.GetComponent<Collider2D> ().bounds;
				_bounds.Encapsulate (colliderBounds.min);
				_bounds.Encapsulate (colliderBounds.max);
			}
			return _bounds;
		}
	}

	public void MoveToOriginalPosition() {
		// Stopping coroutines first prevents two transfers from running at once.
		StopAllCoroutines ();
		StartCoroutine (TransferCouroutine ());
	}

	IEnumerator TransferCouroutine() {
		while (origPos != transform.position) {
			// Moves at 5 world units per second; MoveTowards never overshoots, so the loop ends
			// exactly at origPos.
			float step = 5 *Time.deltaTime;
			transform.position = Vector3.MoveTowards (transform.position, origPos, step);
			yield return null;
		}
	}

	/// <summary>
	/// Each added tile pushes the fragment +1 in z; SetParent with false keeps the clone's position
	/// values as local coordinates under the fragment.
	/// </summary>
	void AddTile(SpriteRenderer child) {
		child.color = color;
		child.transform.SetParent (transform, false);
		transform.position = transform.position.DeltaZ (1f);
		child.gameObject.layer = gameObject.layer;
	}

	public void MoveWithCenterTo(Vector3 pos) {
		var delta = pos - bounds.center;
		transform.position = (transform.position + delta).SetZ (transform.position.z);
	}

	/// <summary>
	/// Snaps by the offset between the grabbed tile and the layout tile overlapping its position,
	/// ignoring z; nothing moves when no layout tile is there.
	/// </summary>
	void AlignToLayoutTile(PointerEventData eventData) {
		if (currentDragObject == null) {
			return;
		}
		var collider = Physics2D.OverlapPoint (currentDragObject.transform.position, layoutTilesMask.value);
		if (collider == null) {
			return;
		}

		snapAudio.Play ();
		var diff = collider.transform.position - currentDragObject.transform.position;
		diff = diff.SetZ (0f);
		transform.position = transform.position + diff;
	}

	#region implemented interfaces of IBeginDragHandler
	public void InitFragmentTiles (List<TileController> tiles) {
		origPos = transform.position;
		foreach (TileController tile in tiles) {
			var instTile = tile.CreateFragmentTile ();
			AddTile (instTile.GetComponent<SpriteRenderer> ());
		}
	}
	public void OnBeginDrag (PointerEventData eventData) {
		// The -20 z shift lasts only for the drag; OnEndDrag adds the 20 back.
		transform.position = VectorExtensions.DeltaZ(transform.position, -20f);
		currentDragObject = eventData.pointerCurrentRaycast.gameObject;
	}
	#endregion

	#region implemented interfaces of IDragHandler
	public void OnDrag (PointerEventData eventData) {
		if (eventData.pointerCurrentRaycast.gameObject != null) {
			dragPoint = eventData.pointerCurrentRaycast.worldPosition;
		}
		if (currentDragObject == null) {
			return;
		}
		// Converts the pixel delta to world units; a 50-pixel move at 100 pixels per unit moves
		// the fragment 0.5 units.
		float pixelsPerUnit = CameraUtils.PixelsPerWorldUnit (eventData.pressEventCamera);
		this.transform.position = this.transform.position + new Vector3 (eventData.delta.x / pixelsPerUnit, eventData.delta.y / pixelsPerUnit, 0);
	}
	#endregion

	#region implemented interfaces of IEndDragHandler

	public void OnEndDrag (PointerEventData eventData)
	{
		// Z is restored and the snap is applied before the completion check, so the check sees the
		// final position.
		transform.position = VectorExtensions.DeltaZ(transform.position, 20f);
		AlignToLayoutTile (eventData);
		currentDragObject = null;
		dragPoint = Vector3.zero;
		GameController.Instance.CheckLevelCompleted ();
	}

	#endregion
}
