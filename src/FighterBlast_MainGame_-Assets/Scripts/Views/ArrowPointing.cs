/*
 * Each LateUpdate, moves an arrow to the viewport edge and rotates it toward an off-screen target.
 * Its child renderers are hidden while the target is on screen, after Show(false), or when the
 * target or camera is missing.
 */
using UnityEngine;

namespace IXTEVIO.Views
{
    // An arrow kept at the screen edge, pointing at a target that is off screen
    public class ArrowPointing : MonoBehaviour
    {
        public Transform Target;
        public Camera TargetCamera;
        public float EdgeMargin = 0.05f;

        private Transform _transform;
        private Renderer[] _renderers;
        private bool _shown = true;
        /// <summary>
        /// Starts true to match renderers enabled at start, so SetVisible only touches the
        /// renderers when the state actually changes.
        /// </summary>
        private bool _visible = true;

        void Awake()
        {
            _transform = transform;
            _renderers = GetComponentsInChildren<Renderer>();
        }

        public void Show(bool show)
        {
            _shown = show;
            if (!show)
            {
                SetVisible(false);
            }
        }

        void LateUpdate()
        {
            if (!_shown || !Target || !TargetCamera)
            {
                SetVisible(false);
                return;
            }

            Vector3 viewport = TargetCamera.WorldToViewportPoint(Target.position);
            Vector2 dir = new Vector2(viewport.x - 0.5f, viewport.y - 0.5f);
            // Example: a target at viewport (1.3, 0.5) gives dir (0.8, 0) and farthest 0.8, which
            // is above 0.5, so the target is off screen.
            float farthest = Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            bool offScreen = farthest > 0.5f;
            SetVisible(offScreen);
            if (!offScreen)
            {
                return;
            }

            // onto the edge of the viewport, less the margin
            dir *= (0.5f - EdgeMargin) / farthest;
            // Continuing the example with a margin of 0.05, dir is scaled by 0.45 / 0.8 to (0.45,
            // 0), which places the arrow at viewport x 0.95.
            Vector3 edge = TargetCamera.ViewportToWorldPoint(new Vector3(0.5f + dir.x, 0.5f + dir.y, viewport.z));
            edge.z = _transform.position.z;
            _transform.position = edge;

            Vector3 toTarget = Target.position - edge;
            // The angle is measured from the positive x axis toward the target.
            _transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg);
        }

        void SetVisible(bool visible)
        {
            if (_visible == visible)
            {
                return;
            }
            _visible = visible;
            for (int i = 0; i < _renderers.Length; i++)
            {
                _renderers[i].enabled = visible;
            }
        }
    }
}
