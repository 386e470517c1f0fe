/*
 * Supplies shared yes/no and single-button dialogs and a progress popup through a static instance
 * set in Awake. The dialog methods fill in a Dialog and return it without showing it, so callers
 * chain show() themselves.
 */
using UnityEngine;


// This component is a dialog switcher and popup manager

public class DialogManager : MonoBehaviour {
  public Dialog dialog1Btn, dialog2Button, progress;

  public string yesText = "YES";
  public string noText = "NO";
  public string okText = "OK";

    // Singleton accessor
    private static System.WeakReference instRef;

    void Awake() {
        instRef = new System.WeakReference(this);
    }
    
    public static DialogManager instance {
        get { return instRef == null ? null : instRef.Target as DialogManager; }
    }

    public Dialog dialogDecide(string message,
                               Dialog.DialogButtonClicked left,
                               Dialog.DialogButtonClicked right = null) {
        return dialog2Button.setMessage(message)
             .setButtonText(yesText, null, noText)
             .setCallbacks(left, null, right);
    }

    public Dialog dialogConfirm(string message,
                                string buttonText,
                                Dialog.DialogButtonClicked ok = null) {
        return dialog1Btn.setMessage(message)
                .setButtonText(null, buttonText, null)
                .setCallbacks(null, ok, null);
    }



    public void showProgress(string message) {
        progress.setMessage(message).show();
    }

    public void hideProgress() {
        progress.dismiss();
    }
}
