/*
 * Slides the item panel in or out on each click by playing one position tween, then swapping its
 * ends so the next play runs the other way. The flag finishShow blocks clicks until the tween ends
 * and FinishTweenItemPanel runs.
 */
using UnityEngine;

public class ItemPanel : MonoBehaviour {

  [SerializeField]
  private TweenPosition panelTweenPosition;
  public bool disableButton = false;

  public bool isShowing = true;
  private bool finishShow = true;

  private void OnClick() {
    OnReleaseItemButton();
  }

  public void OnReleaseItemButton() {
    if( !finishShow || disableButton )
      return;
    Manager.Audio.SoundControl.PlayCommonSFX( SoundControl.CommonSFX.Button02 );

    finishShow = false;
    panelTweenPosition.callWhenFinished = "FinishTweenItemPanel";
    panelTweenPosition.eventReceiver = this.gameObject;

    panelTweenPosition.Reset();
    panelTweenPosition.enabled = true;
  }

  public void FinishTweenItemPanel() {
    isShowing = !isShowing;
    finishShow = true;

    // Swapping from and to makes the next play run in reverse. The flag isShowing flips only here,
    // after the move ends.
    Vector3 temp = panelTweenPosition.to;
    panelTweenPosition.to = panelTweenPosition.from;
    panelTweenPosition.from = temp;

    panelTweenPosition.enabled = false;
  }
}
