// Stand-in for the Unity engine: camera, 2D colliders and their point queries, sprites, sound, animator.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	// An orthographic camera filling the screen.
	public class Camera : Component {
		public float orthographicSize = 5f;

		float PixelsPerUnit {
			get { return Screen.height / (orthographicSize * 2f); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 point) {
			var origin = transform.position;
			return new Vector3(origin.x + (point.x - Screen.width / 2f) / PixelsPerUnit, origin.y + (point.y - Screen.height / 2f) / PixelsPerUnit, origin.z + point.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 point) {
			var origin = transform.position;
			return new Vector3((point.x - origin.x) * PixelsPerUnit + Screen.width / 2f, (point.y - origin.y) * PixelsPerUnit + Screen.height / 2f, point.z - origin.z);
		}
	}

	public abstract class Collider2D : Component {
		public abstract Bounds bounds { get; }
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);

		/// <summary>
		/// These bounds ignore the object's rotation and any collider offset, which Unity's
		/// BoxCollider2D bounds take into account.
		/// </summary>
		public override Bounds bounds {
			get {
				var scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0));
			}
		}
	}

	public static class Physics2D {
		// The colliders of active objects on the mask's layers that hold the point, front-most (least z) first.
		static IEnumerable<Collider2D> At(Vector2 point, int layerMask) {
			var hits = new List<Collider2D>();
			foreach (var obj in GameObject.all) {
				var collider = (layerMask & 1 << obj.layer) != 0 ? obj.GetComponent<Collider2D>() : null;
				if (collider != null && obj.activeInHierarchy) {
					var bounds = collider.bounds;
					if (Mathf.Abs(bounds.center.x - point.x) <= bounds.extents.x && Mathf.Abs(bounds.center.y - point.y) <= bounds.extents.y) {
						hits.Add(collider);
					}
				}
			}
			return hits.OrderBy(c => c.transform.position.z);
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask) {
			return At(point, layerMask).FirstOrDefault();
		}

		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask, float minDepth) {
			int count = 0;
			foreach (var collider in At(point, layerMask).Where(c => c.transform.position.z >= minDepth).Take(results.Length)) {
				results[count++] = collider;
			}
			return count;
		}
	}

	public class SpriteRenderer : Component {
		public Color color = new Color(1, 1, 1);
	}

	public class AudioSource : Component {
		/// <summary>
		/// Only logs the object's name in this stub; Unity's AudioSource.Play plays the assigned
		/// clip.
		/// </summary>
		public void Play() {
			Debug.Log("sound " + gameObject.name);
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public class Animator : Component {
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) {
			bools[name] = value;
		}

		public bool GetBool(string name) {
			return bools.GetValueOrDefault(name);
		}
	}
}
