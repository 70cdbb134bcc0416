/*
 * Computes the combined 2D collider bounds of this object's direct children, then shifts the
 * object so that their centre sits at the world origin, keeping its own z.
 */
using UnityEngine;

public class ColiderBounds : MonoBehaviour {

	/// <summary>
	/// Each direct child is expected to have a Collider2D; with no children the result is a
	/// zero-size box at the origin.
	/// </summary>
	public Bounds Bounds {
		get {
			var bounds = new Bounds (Vector3.zero, Vector3.zero);
			var first = true;
			foreach (Transform child in transform) {
				var colliderBounds = child.GetComponent<Collider2D> ().bounds;
				if (first) {
					bounds = colliderBounds;
					first = false;
				}
				bounds.Encapsulate (colliderBounds.min);
				bounds.Encapsulate (colliderBounds.max);
			}
			return bounds;
		}
	}

	public void CenterOnColliders() {
		var delta = Vector3.zero - Bounds.center;
		transform.position = (transform.position + delta).SetZ (transform.position.z);
	}
}
