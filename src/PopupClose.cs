using UnityEngine;

public class PopupClose : MonoBehaviour
{
    public PopupController popController;

    /// <summary>
    /// Lowercase "c" here, unlike PopupCancel and PopupConfirm.
    /// </summary>
    public void Onclick()
    {
        popController.ClosePressed();
    }
}
