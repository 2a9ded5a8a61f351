/*
 * Editor helper whose context-menu commands set the sorting layer or sorting order on every
 * Renderer of this object and its active children, or shift each of their orders by
 * IncrementSortOrderValue.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortLayerHelper : MonoBehaviour
{
    public string LayerName;
    public int SortOrder;

    public int IncrementSortOrderValue = 0;

    [ContextMenu("Apply Layer Name")]
    public void ApplyLayerName ()
    {
        var renderers = this.GetComponentsInChildren<Renderer>();

        if (renderers != null)
        {
            foreach (var r in renderers)
            {
                r.sortingLayerName = this.LayerName;
            }
        }
    }

    [ContextMenu("Apply Sort Order")]
    public void ApplySortOrder ()
    {
        var renderers = this.GetComponentsInChildren<Renderer>();
        
        if (renderers != null)
        {
            foreach (var r in renderers)
            {
                r.sortingOrder = this.SortOrder;
            }
        }
    }

    [ContextMenu("Increase Sort Order")]
    public void IncreaseSortOrder ()
    {
        var renderers = this.GetComponentsInChildren<Renderer>();
        
        if (renderers != null)
        {
            foreach (var r in renderers)
            {
                // Adds to each renderer's own order, so their relative order is kept: orders 1 and
                // 3 with an increment of 5 become 6 and 8, and the default 0 changes nothing.
                r.sortingOrder += this.IncrementSortOrderValue;
            }
        }
    }
}
