using UnityEngine;

public class PopupCancel : MonoBehaviour
{
    public PopupController popController;


    /// <summary>
    /// Routes the NGUI click to CancelPressed on the assigned controller.
    /// </summary>
    public void OnClick()
    {
        popController.CancelPressed();
    }
}
