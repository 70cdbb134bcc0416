/*
 * A yes/no dialog: ShowDialog shows it through the Animator's visible flag, fills the point labels
 * and stores a callback; Approve hides it and passes the answer to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkipLevelDialogController : MonoBehaviour {

	public Text labelAvailablePoints;
	public Text labelCostPoints;
	public Button buttonYes;

	Action<bool> _callbackAction;

	public void ShowDialog(int availablePoints, int costPoints, bool disableYes, Action<bool> callback) {
		buttonYes.interactable = !disableYes;
		GetComponent<Animator>().SetBool("visible", true);
		this._callbackAction = callback;
		labelAvailablePoints.text = availablePoints.ToString ();
		labelCostPoints.text = "-" + costPoints.ToString ();
	}

	/// <summary>
	/// ShowDialog must have run first, otherwise the stored callback is null.
	/// </summary>
	public void Approve(bool yes) {
		GetComponent<Animator>().SetBool("visible", false);
		this._callbackAction (yes);
	}
}
