/*
 * Relays a click on its object to ConfirmPressed on the linked controller.
 */
using UnityEngine;

public class PopupConfirm :  MonoBehaviour
{
    public PopupController popController;

    public void OnClick()
    {
        popController.ConfirmPressed();
    }
}
