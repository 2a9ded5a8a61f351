/*
 * Every CullingUpdateInterval seconds, turns off the renderers of scene CullableGameObjects whose
 * 2D collider bounds lie outside this camera's view. Their renderers are turned back on when
 * culling stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraCulling : MonoBehaviour
{
    private CullableGameObject[] _cullableObjects;
    private Camera _camera;

    public bool AutoStart = true;
    public float CullingUpdateInterval = 0.3f;
    public bool IsCulling { get; set; }

    void Start()
    {
        _camera = GetComponent<Camera>();
        if (AutoStart)
        {
            StartCull();
        }
    }

    public void StartCull()
    {
        if (IsCulling) return;
        IsCulling = true;

        if (_cullableObjects == null || _cullableObjects.Length == 0)
        {
            // Objects are gathered once, at the first StartCull that finds the array empty;
            // objects created after that are not picked up.
            _cullableObjects = FindObjectsOfType<CullableGameObject>();
        }

        StartCoroutine(CullCullableObjects());
    }

    public void StopCulling()
    {
        if (!IsCulling) return;
        IsCulling = false;
        StopCoroutine("CullCullableObjects");
        UnCullObjects();
    }

    IEnumerator CullCullableObjects()
    {
        while (IsCulling)
        {
            yield return new WaitForSeconds(CullingUpdateInterval);
            // Checked again after the wait, since StopCulling may have run during it.
            if (IsCulling)
                Cull();
        }
    }

    private void Cull()
    {
        if (_cullableObjects == null) return;

        // The frustum planes are computed once per pass and reused for every object.
        var cam_planes = GeometryUtility.CalculateFrustumPlanes(_camera);
        for (int i = 0; i < _cullableObjects.Length; ++i)
        {
            var cullableObject = _cullableObjects[i];
            if (cullableObject && cullableObject.EnableCulling)
            {
                // Tests the collider's world bounds box against the frustum; objects whose
                // EnableCulling is off keep their current state.
                var visible = GeometryUtility.TestPlanesAABB(cam_planes, cullableObject.selfCollider2D.bounds);
                cullableObject.SetVisible(visible);
            }
        }
    }

    private void UnCullObjects()
    {
        for (int i = 0; i < _cullableObjects.Length; ++i)
        {
            var cullableObject = _cullableObjects[i];
            if (cullableObject && cullableObject.EnableCulling)
            {
                cullableObject.SetVisible(true);
            }
        }
    }
}
