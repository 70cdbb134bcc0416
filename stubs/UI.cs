// Stand-in for the Unity engine: UI, events, pointer drags and analytics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {

	public class UnityEvent {
		Action listeners;

		public void AddListener(Action listener) {
			listeners += listener;
		}

		public void Invoke() {
			listeners?.Invoke();
		}
	}

	public class UnityEvent<T> {
		Action<T> listeners;

		public void AddListener(Action<T> listener) {
			listeners += listener;
		}

		public void Invoke(T value) {
			listeners?.Invoke(value);
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Text : MonoBehaviour {
		public string text;
		public Color color;
	}

	public class Image : MonoBehaviour {
		public Color color;
	}

	public class Button : MonoBehaviour {
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : MonoBehaviour {
		public float minValue;
		public float maxValue = 1f;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		float _value;

		public float value {
			get { return _value; }
			set {
				value = Math.Clamp(value, minValue, maxValue);
				if (value != _value) {
					_value = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class Toggle : MonoBehaviour {
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		bool _isOn = true;

		public bool isOn {
			get { return _isOn; }
			set {
				if (value != _isOn) {
					_isOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}
}

namespace UnityEngine.EventSystems {

	public interface IBeginDragHandler {
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler {
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler {
		void OnEndDrag(PointerEventData eventData);
	}

	public struct RaycastResult {
		public GameObject gameObject;
		public Vector3 worldPosition;
	}

	public class PointerEventData {
		public RaycastResult pointerCurrentRaycast;
		public Vector2 delta;
		public Camera pressEventCamera;
	}

	public static class EventSystem {
		static RaycastResult Raycast(Camera camera, Vector2 screenPoint) {
			var world = camera.ScreenToWorldPoint(screenPoint);
			var hit = Physics2D.OverlapPoint(world, ~0);
			return new RaycastResult { gameObject = hit?.gameObject, worldPosition = world };
		}

		// Presses at one screen point, moves to the other over some frames and releases there. The drag goes to
		// the drag handler of the front-most collider's object or of its nearest parent that has one.
		public static void Drag(Camera camera, Vector2 from, Vector2 to, int frames) {
			var data = new PointerEventData { pressEventCamera = camera, pointerCurrentRaycast = Raycast(camera, from) };
			IDragHandler handler = null;
			for (var t = data.pointerCurrentRaycast.gameObject?.transform; t != null && handler == null; t = t.parent) {
				handler = t.GetComponent<IDragHandler>();
			}
			if (handler == null) {
				return;
			}
			(handler as IBeginDragHandler)?.OnBeginDrag(data);
			var step = new Vector2((to.x - from.x) / frames, (to.y - from.y) / frames);
			for (int i = 1; i <= frames; i++) {
				data.delta = step;
				data.pointerCurrentRaycast = Raycast(camera, new Vector2(from.x + step.x * i, from.y + step.y * i));
				handler.OnDrag(data);
				Engine.Frame();
			}
			(handler as IEndDragHandler)?.OnEndDrag(data);
		}
	}
}

namespace UnityEngine.Analytics {

	public static class Analytics {
		/// <summary>
		/// Only logs the name and data in this stub; Unity's CustomEvent sends the event to the
		/// analytics service and returns an AnalyticsResult.
		/// </summary>
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			Debug.Log("analytics " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
		}
	}
}
