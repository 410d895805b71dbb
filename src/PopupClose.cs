/*
 * Relays a click on its object to ClosePressed on the linked controller.
 */
using UnityEngine;

public class PopupClose : MonoBehaviour
{
    public PopupController popController;

    public void OnClick()
    {
        popController.ClosePressed();
    }
}
