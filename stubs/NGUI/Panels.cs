// Stand-in for NGUI's UIPanel, UIAnchor, UIDraggablePanel and UITable: panels hold widgets, the
// draggable panel moves its content, the table lays its children out in rows.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

public class UIAnchor : MonoBehaviour
{
}

public class UIDraggablePanel : MonoBehaviour
{
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
    }
}

public class UITable : MonoBehaviour
{
    /// <summary>Children per row; 0 puts them all in one row.</summary>
    public int columns;
    public Vector2 padding;
    public bool sorted;
    /// <summary>Set to lay the table out at its next Update.</summary>
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Places the active children from the top left, left to right and then downwards: each column is
    /// as wide as its widest child and each row as tall as its tallest, with the padding around each.
    /// A child's size is the largest scale among its widgets (an NGUI widget's scale is its size).
    /// </summary>
    public void Reposition()
    {
        List<Transform> items = new List<Transform>();
        foreach (Transform child in GetComponentsInChildren<Transform>())
        {
            if (child.parent == transform && child.gameObject.active)
            {
                items.Add(child);
            }
        }
        if (sorted)
        {
            items.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
        }

        int cols = columns > 0 ? columns : Mathf.Max(items.Count, 1);
        int rows = (items.Count + cols - 1) / cols;
        float[] widths = new float[cols];
        float[] heights = new float[rows];
        Vector2[] sizes = new Vector2[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            foreach (UIWidget w in items[i].GetComponentsInChildren<UIWidget>())
            {
                Vector3 s = w.transform.localScale;
                sizes[i] = new Vector2(Mathf.Max(sizes[i].x, Mathf.Abs(s.x)), Mathf.Max(sizes[i].y, Mathf.Abs(s.y)));
            }
            widths[i % cols] = Mathf.Max(widths[i % cols], sizes[i].x);
            heights[i / cols] = Mathf.Max(heights[i / cols], sizes[i].y);
        }

        float y = 0f;
        for (int r = 0; r < rows; r++)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < items.Count; c++)
            {
                Transform t = items[r * cols + c];
                t.localPosition = new Vector3(x + padding.x, -(y + padding.y), t.localPosition.z);
                x += widths[c] + padding.x * 2f;
            }
            y += heights[r] + padding.y * 2f;
        }
    }
}
