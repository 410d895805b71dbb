using UnityEngine;

public class PopupCancel : MonoBehaviour
{
    public PopupController popController;


    /// <summary>
    /// Routes the NGUI click to ClosePressed on the assigned controller.
    /// </summary>
    public void OnClick()
    {
        popController.ClosePressed();
    }
}
