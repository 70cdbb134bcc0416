/*
 * Keeps game settings in PlayerPrefs and binds them to the settings screen's sliders and toggles.
 * The static properties read with defaults of 6 fragments, size 8 and all shapes on, so other code
 * can read settings without this screen existing. Awake loads the stored values into the controls
 * and hooks the shape toggles. The slider handlers write each change straight back to the stored
 * preferences.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {

	public LabeledSliderController fragments;
	public LabeledSliderController fieldSize;
	public LabeledSliderController volume;

	public Toggle triangle;
	public Toggle hexagon;
	public Toggle rectangle;

	public static float Fragments {
		get {
			return PlayerPrefs.GetFloat ("fragments", 6f);
		}
		set {
			PlayerPrefs.SetFloat ("fragments", value);
		}
	}
	public static float MatrixSize {

		get {
			return PlayerPrefs.GetFloat ("size", 8);
		}
		set {
			PlayerPrefs.SetFloat ("size", value);
		}
	}

	public static bool IsTriangleEnabled {
		get {
			return PlayerPrefs.GetInt ("triangle", 1) == 1;
		}
		set {
			PlayerPrefs.SetInt ("triangle", value ? 1 : 0);
		}
	}
	public static bool IsRectangleEnabled {
		get {
			return PlayerPrefs.GetInt ("rectangle", 1) == 1;
		}
		set {
			PlayerPrefs.SetInt ("rectangle", value ? 1 : 0);
		}
	}
	public static bool IsHexagonEnabled {
		get {
			return PlayerPrefs.GetInt ("hexagon", 1) == 1;
		}
		set {
			PlayerPrefs.SetInt ("hexagon", value ? 1 : 0);
		}
	}


	// Use this for initialization
	void Awake() {

		// Volume has no static property. It is read and written under the "volume" key here and in
		// VolumeChanged, and applied globally through AudioListener.
		var vol = PlayerPrefs.GetFloat ("volume", 1f);
		volume.slider.value = vol;
		AudioListener.volume = vol;

		fragments.slider.value = Fragments;
		fieldSize.slider.value = MatrixSize;

		// If this change would turn every shape off, the toggle is forced back on and stored as
		// true, so at least one shape stays enabled.
		triangle.onValueChanged.AddListener ((b) => {
			var allDisabled = CheckAllShapesDisabled();
			if (allDisabled) {
				triangle.isOn = true;
				IsTriangleEnabled = true;
			} else {
				IsTriangleEnabled = b;
			}
		});
		hexagon.onValueChanged.AddListener ((b) => {
			var allDisabled = CheckAllShapesDisabled();
			if (allDisabled) {
				hexagon.isOn = true;
				IsHexagonEnabled = true;
			} else {
				IsHexagonEnabled = b;
			}
		});
		rectangle.onValueChanged.AddListener ((b) => {
			var allDisabled = CheckAllShapesDisabled();
			if (allDisabled) {
				rectangle.isOn = true;
				IsRectangleEnabled = true;
			} else {
				IsRectangleEnabled = b;
			}
		});
		// These run after the listeners are attached, so any toggle whose state changes here fires
		// its listener. The listener stores the same value back.
		triangle.isOn = IsTriangleEnabled;
		rectangle.isOn = IsRectangleEnabled;
		hexagon.isOn = IsHexagonEnabled;
	}

	bool CheckAllShapesDisabled() {
		return !triangle.isOn && !rectangle.isOn && !hexagon.isOn;
	}

	void Start () {
	
	}

	public void Show() {
		gameObject.GetComponent<Scaler> ().Show ();
	}

	/// <summary>
	/// Stores the float slider value as is; rounding happens where it is read.
	/// </summary>
	public void FragmentsChanged() {
		Fragments = fragments.slider.value;
	}

	public void FieldSizeChanged() {
		MatrixSize = fieldSize.slider.value;
	}

	public void VolumeChanged() {
		AudioListener.volume = volume.slider.value;
		PlayerPrefs.SetFloat ("volume", AudioListener.volume);
	}
}
