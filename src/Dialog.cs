/*
 * Reusable popup with a message and up to three buttons, set up through chained setters that each
 * return the same Dialog, then shown and hidden by the attached Transition. Each button handler
 * runs its stored callback, if any, and then dismisses the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour {
  public Text message;
  public Button leftButton, centerButton, rightButton;
  public Text leftText, centerText, rightText;
  public Transition transition;

  /// <summary>
  /// Passed to the transition on both show and dismiss, so entry and exit treat the background
  /// screen the same way.
  /// </summary>
  private bool disableBackgroundScreen;

  public delegate void DialogButtonClicked();

  private DialogButtonClicked onLeftButtonClicked, onRightButtonClicked, onCenterButtonClicked;

  public Dialog setMessage(string msg) {
    message.text = msg;
    return this;
  }

  public Dialog setButtonText(string left, string right) {
    setButtonText(left, null, right);
    return this;
  }

  public Dialog setButtonText(string center) {
    setButtonText(null, center, null);
    return this;
  }
  /// <summary>
  /// A null argument or a missing Text reference leaves that label unchanged, so
  /// setButtonText("OK") changes only the center label.
  /// </summary>
  public Dialog setButtonText(string left, string center, string right) {
    if ((left != null) && (leftText != null))
    {
        leftText.text = left;
    }
    if ((center != null) && (centerText != null))
    {
        centerText.text = center;
    }
    if ((right != null) && (rightText != null))
    {
        rightText.text = right;
    }
    return this;
  }

  /// <summary>
  /// Replaces all three callbacks at once; a null entry clears that button's action, and the button
  /// then only dismisses.
  /// </summary>
  public Dialog setCallbacks(DialogButtonClicked onLeftButtonClicked,
                             DialogButtonClicked onCenterButtonClicked,
                             DialogButtonClicked onRightButtonClicked) {
    this.onLeftButtonClicked = onLeftButtonClicked;
    this.onCenterButtonClicked = onCenterButtonClicked;
    this.onRightButtonClicked = onRightButtonClicked;
    return this;
  }

  public Dialog hideBackgroundScreen(bool hide) {
    disableBackgroundScreen = hide;
    return this;
  }

  public void show() {
    transition.enter(disableBackgroundScreen);
    playPopupSound();
  }

  public void dismiss() {
    transition.exit(disableBackgroundScreen);
  }

  private void playPopupSound() {
  }

  /// <summary>
  /// The callback runs before the exit transition starts.
  /// </summary>
  public void onLeftButtonClick() {
      if (onLeftButtonClicked != null)
          onLeftButtonClicked();
    dismiss();
  }

  public void onCenterButtonClick() {
    if (onCenterButtonClicked != null) onCenterButtonClicked();
    dismiss();
  }

  public void onRightButtonClick() {
      if (onRightButtonClicked != null)
          onRightButtonClicked();
      dismiss();
  }
}
