/*
 * Hides the button when no Android package is set; otherwise OpenLink opens that package's store
 * page through a market URL.
 */
using UnityEngine;

public class LinkedAppButton : MonoBehaviour {

	public string androidPackage;
	public string iOSAppId;

	private void Awake() {
		if (androidPackage == null || androidPackage.Length < 1) {
			this.gameObject.SetActive (false);
		}
	}

	public void OpenLink() {
		Application.OpenURL ("market://details?id="+androidPackage);
	}

}
