/*
 * Deactivates its GameObject on Start, hiding the element at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugElement : MonoBehaviour {

	void Start () {
		gameObject.SetActive (false);
	}
	
	void Update () {
		
	}
}
