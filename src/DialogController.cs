/*
 * Modal message box built from a prefab under the scene's UI root, with a confirm button, an
 * optional cancel button and an optional more-games button. CreateDialog instantiates and fills
 * it; each button runs its stored callback, if any, and destroys the dialog, and AndroidBackKey
 * maps the back key onto one of those buttons.
 */
using UnityEngine;

public class DialogController : MonoBehaviour
{
    public enum DialogType
    {
        CONFIRM,
        CONFIRM_CANCEL,
		SIZE
    }

    public UILabel titleLabel;
    public UILabel contextLabel;

    public GameObject cancelButton;
    public GameObject confirmButton;
    public GameObject moreGameButton;

    private System.Action _confirmCallback;
    private System.Action _cancelCallback;

	public DialogType dialogType;

    public static void CreateDialog(string title, string context, DialogType dialogType, System.Action confirmCallback = null, System.Action cancelCallback = null, bool isExitGame = false, string buttonText = "", bool isFromIntro = false)
    {
        GameObject dialogPrefab = Common.ResourceLoad("Prefabs/UI/Dialog", FileType.prefab, true) as GameObject;
        GameObject uiRoot = GameObject.Find("UI Root (3D)");
        // Sets the type on the loaded prefab before cloning so the copy carries it; OpenDialog
        // does not store its dialogType argument, and AndroidBackKey reads this field.
        dialogPrefab.GetComponent<DialogController>().dialogType = dialogType;
        GameObject dialog = Instantiate(dialogPrefab, uiRoot.transform);
        dialog.GetComponent<DialogController>().OpenDialog(title, context, dialogType, confirmCallback, cancelCallback, isExitGame, buttonText, isFromIntro);
    }

    public void OpenDialog(string title, string context, DialogType dialogType, System.Action confirmCallback = null, System.Action cancelCallback = null, bool isExitGame = false, string buttonText = "", bool isFromIntro = false)
    {
        if (isExitGame)
        {
            moreGameButton.SetActive (true);
        }
        else
        {
            moreGameButton.SetActive (false);
        }

        // Cancel is shown only for CONFIRM_CANCEL; the parameter, not the field, drives this.
        cancelButton.SetActive(dialogType == DialogType.CONFIRM_CANCEL);
        titleLabel.text = title;
        contextLabel.text = context;

        _confirmCallback = confirmCallback;
        _cancelCallback = cancelCallback;

        // Only the intro path relabels the buttons from the local string table.
        if (isFromIntro)
        {
            confirmButton.transform.Find("Label").GetComponent<UILabel>().text = LocalStringDatabase.GetString("SYSTEM_MSG_Confirm");
            cancelButton.transform.Find("Label").GetComponent<UILabel>().text = LocalStringDatabase.GetString("SYSTEM_MSG_Cancel");
        }
    }

    public void OnClickedConfirm()
    {
        if (_confirmCallback != null)
        {
            _confirmCallback();
        }

        Destroy(gameObject);
    }

    public void OnClickedCancel()
    {
        if (_cancelCallback != null)
        {
            _cancelCallback();
        }

        Destroy(gameObject);
    }

    public void OnClickMoreGame()
	{
		// Without a lobby the dialog stays open.
		if (MainLobbyManager._instance != null) {
			MainLobbyManager._instance.OnClickMoreGame ();
		} else {
			return;
		}
		Destroy (gameObject);
	}

    public void AndroidBackKey ()
	{
		// Back on a confirm-cancel dialog cancels; on a confirm-only dialog it confirms when a
		// callback exists, so that action still runs, and otherwise just closes it.
		if (this.dialogType == DialogType.CONFIRM_CANCEL) {
			SoundManager.Instance.PlaySFX ("sys_back_button");
			this.OnClickedCancel ();
		} else if (this.dialogType == DialogType.CONFIRM) {
			if ( this._confirmCallback != null ) {
				SoundManager.Instance.PlaySFX ("sys_button");
				this.OnClickedConfirm ();
			} else {
				SoundManager.Instance.PlaySFX ("sys_back_button");
				this.OnClickedCancel ();
			}
		} else {
			SoundManager.Instance.PlaySFX ("sys_back_button");
			this.OnClickedCancel ();
		}
	}
}
