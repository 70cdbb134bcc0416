/*
 * Links a labelled slider panel to its slider, set during scene construction.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabeledSliderController : MonoBehaviour {

	public Slider slider;
}
