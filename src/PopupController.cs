/*
 * Shows and hides popup dialogs through a static instance that other scripts reach as
 * PopupController.popup. Feedback calls play a sound, and timed notices turn a dialog on for t
 * seconds. The mission dialog runs in order: it drops in, MissionUI is set up, it waits, then it
 * drops out. A shared blur object sits behind the dialogs and is switched off when a dialog drops
 * out or an instruction is hidden.
 */
using UnityEngine;
using System.Collections;

public class PopupController : MonoBehaviour {

	public static PopupController popup;

	public GameObject magicTimeDialog;
	public GameObject completeTargetDialog;
	public GameObject missionDialog;
	public GameObject instructionDialog;
	public GameObject blurObject;
	public GameObject arrow;

	public static readonly float dropInDuration = 0.4f;
	public static readonly float dropOutDuration = 0.4f;

	// Use this for initialization
	void Awake () {
		// Both branches assign, so whichever instance wakes last becomes the shared popup.
		if (popup == null)
			popup = this;
		else if (popup != this)
			popup = this;
	}

	/// <summary>
	/// A null dialog skips the show-and-hide and just ends.
	/// </summary>
	IEnumerator PopupNotify(GameObject dialog, float t){
		if (dialog != null) {
			dialog.SetActive(true);
			yield return new WaitForSeconds(t);
			dialog.SetActive(false);
		}
		yield return null;
	}

    public void PopupGoodDlg(float t)
    {
		// The sound plays only while gameplay is active.
		if(GamePlayController.isPlay)
        	SoundController.sound.NotifyGood();
    }

	public void PopupAwesomeDlg(float t){
		if(GamePlayController.isPlay)
			SoundController.sound.NotifyAwesome();
	}

	public void PopupPerfectDlg(float t){
		if(GamePlayController.isPlay)
			SoundController.sound.NotifyPerfect();
	}

	public void PopupMagicTimeDlg(float t){
		SoundController.sound.NotifyMagicTime();
		StartCoroutine(PopupNotify(magicTimeDialog, t));
	}

	public void PopupCompleteTargetDlg(float t){
		SoundController.sound.NotifyCompleteTargetVoice();
		SoundController.sound.NotifyCompleteTarget();
		StartCoroutine(PopupNotify(completeTargetDialog, t));
	}


    /// <summary>
    /// Each step is yielded in turn, so MissionUI is set up only after the drop-in step returns.
    /// </summary>
    public IEnumerator PopupMissionDlg(float dropInDuration, float standByDuration ,float dropOutDuration)
    {
		yield return StartCoroutine(DropInDialog(missionDialog,dropInDuration));
		MissionUI.missionUI.InitMissionUI();
		yield return new WaitForSeconds(standByDuration);
		yield return StartCoroutine(DropOutDialog(missionDialog,dropOutDuration));		
		yield return null;
    }

	public IEnumerator DropInDialog(GameObject dialog, float dropInDuration){
		dialog.SetActive(true);
		blurObject.SetActive(true);
		Animator animator = dialog.GetComponent<Animator>();
		if(animator != null)
		{
			animator.enabled = true;
			animator.SetBool("isDropIn",true);
		}
		yield return null;
	}

	public IEnumerator DropOutDialog(GameObject dialog, float dropOutDuration, bool keepBlur = false){
		dialog.SetActive(true);
		Animator animator = dialog.GetComponent<Animator>();
		if(animator != null)
		{
			animator.SetBool("isDropOut",true);
		}
		// Waits the given time so the drop-out animation can play before the dialog is hidden.
		yield return new WaitForSeconds(dropOutDuration);
		if(animator != null)
		{
			animator.enabled = false;
		}
		dialog.SetActive(false);

		if (!keepBlur) {
			// While an instruction is running, the blur stays on; if reading SupportController
			// throws, the blur is hidden anyway.
			try {
				if (!SupportController.support.instructing) {
					blurObject.SetActive (false);
				}
			} catch (System.Exception e) {
				Debug.Log (e.Message);
				blurObject.SetActive (false);
			}
		} else {
			blurObject.SetActive(true);
		}
		yield return null;
	}

	public void PopupInstruction(Vector3 dialogPosition, Vector3 peoplePosition, Vector3 arrowPosition, int index, bool hasBlur = true){
		if(hasBlur)
			blurObject.SetActive(true);
		
		instructionDialog.transform.localPosition = dialogPosition;
		// Child 1 holds the instruction variants, and index turns one on.
		instructionDialog.transform.GetChild(0).localPosition = peoplePosition;
		instructionDialog.transform.GetChild(1).GetChild(index).gameObject.SetActive(true);
		instructionDialog.SetActive(true);

		arrow.transform.position = arrowPosition;
		arrow.SetActive(true);

	}

	public void HideInstruction(){
		try{
			// Turns off every variant so that the next PopupInstruction shows only its own.
			for (int i = 0; i < instructionDialog.transform.GetChild (1).childCount; i++) {
				instructionDialog.transform.GetChild (1).GetChild (i).gameObject.SetActive (false);
			}
		}catch (System.Exception e) {
			Debug.Log (e.Message);
		}
		instructionDialog.SetActive(false);

		arrow.SetActive(false);

		// The blur is hidden even when PopupInstruction ran without it.
		blurObject.SetActive(false);
	}
}
