/*
 * Tells MainControl on the main camera this dialog closed, choosing the final callback when
 * isFinalPanel is set.
 */
using UnityEngine;

public class Panel : MonoBehaviour {

	public bool isFinalPanel;

	public void IfClose() {

		if (isFinalPanel) {
			Camera.main.GetComponent<MainControl>().FinalDialogClosed();
		} else {
			Camera.main.GetComponent<MainControl>().DialogClosed();
		}
		
	}

}
