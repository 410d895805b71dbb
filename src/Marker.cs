using UnityEngine;

/// <summary>
/// マーカー
/// </summary>
public class Marker : MonoBehaviour
{
    /// <summary>
    /// マーカーID
    /// </summary>
    [SerializeField]
    private int id;

    /// <summary>
    /// マーカーID
    /// </summary>
    public int Id
    {
        // Read-only; the value comes only from the serialized field, 0 unless set.
        get { return id; }
    }
}
