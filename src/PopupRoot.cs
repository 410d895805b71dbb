/*
 * Holds an inspector-assigned array of PopupController instances, preloadPopupList.
 */
using UnityEngine;

public class PopupRoot : MonoBehaviour
{
    public PopupController[] preloadPopupList;
}
