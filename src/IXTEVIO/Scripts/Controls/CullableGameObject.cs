/*
 * Holds the renderers that CameraCulling switches on and off and the 2D collider whose bounds
 * decide visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class CullableGameObject : MonoBehaviour
{

    public List<Renderer> Renderers;
    public List<Renderer> IgnoreRenderers;
    public Collider2D selfCollider2D;
    public bool EnableCulling { get; set; }

    void Start()
    {
        if (Renderers == null || Renderers.Count == 0)
        {
            Renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
        }
        if (!selfCollider2D)
        {
            selfCollider2D = GetComponentInChildren<Collider2D>();
        }
        // Ignored renderers are removed once and the ignore list is dropped, so SetVisible never
        // touches them.
        if (IgnoreRenderers != null && 
            IgnoreRenderers.Count > 0 &&
            Renderers != null &&
            Renderers.Count > 0)
        {
            Renderers.RemoveAll((r) => IgnoreRenderers.Contains(r));
            IgnoreRenderers.Clear();
            IgnoreRenderers = null;
        }
        // Set last, so CameraCulling skips this object until Start has run; WeaponBase.Break turns
        // it off again.
        EnableCulling = true;
    }

    public void SetVisible(bool visible)
    {
        for (int i = 0; i < Renderers.Count; ++i)
        {
            Renderers[i].enabled = visible;
        }
    }
}
