/*
 * Moves the camera to follow a target's x and y inside a clamped box while keeping its own z, and
 * runs timed slow-motion sequences that lower Time.timeScale, can zoom to FocusFOV and swap the
 * target for a while. ActivateSlowMotion or SlowMotionFocus saves the current target and sets a
 * level. DoWork, run from whichever Unity update callback UpdateMode selects, counts unscaled time
 * down through the levels and at the end restores the target, the zoom and a time scale of 1. In
 * free mode the Action button cycles the target through connected players who still have HP.
 */
using Thinksquirrel.CShake;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform Target;
    public Vector3 MinBound;
    public Vector3 MaxBound;

    public CameraShake CamShake;

    public float SlowMotionTimeScale = 0.35f;
    public float SlowMotionDuration = 1.5f;
    public float SlowestMotionDuration = 1;
    public CameraUpdateMode UpdateMode = CameraUpdateMode.LateUpdate;

    private Transform _transform;
    private Camera _camera;

    private bool _freeMode;
    private int _freeModePlayerIndex;

    public float FocusFOV;
    public float SlowestMotionTimeScale;

    private bool _activateSlowMotion;
    private float _deltaTimeSinceSlowMo;
    private Transform _targetBeforeSlowMo;

    private int _slowMoLevel;
    private float _normalFOV;

    public Camera ActualCamera
    {
        get { return _camera; }
    }

    // Use this for initialization
    void Start()
    {
        _transform = transform;
        _camera = GetComponent<Camera>();
        // Saved so the zoom can be put back when slow motion ends after SlowMotionFocus changed
        // orthographicSize.
        _normalFOV = _camera.orthographicSize;
    }

    void DoWork()
    {
        if (_activateSlowMotion)
        {
            // Level 1 lasts SlowMotionDuration and any higher level SlowestMotionDuration. Each
            // expiry drops the level by 2, so level 3 runs the slowest stage and then level 1,
            // while levels 1 and 2 end after a single stage.
            float slowMoTime = _slowMoLevel == 1 ? SlowMotionDuration : SlowestMotionDuration;
            if (_deltaTimeSinceSlowMo >= slowMoTime)
            {
                _deltaTimeSinceSlowMo = 0;
                _slowMoLevel -= 2;
                if (_slowMoLevel <= 0)
                {
                    _camera.orthographicSize = _normalFOV;
                    _activateSlowMotion = false;
                    Time.timeScale = 1;
                    Target = _targetBeforeSlowMo;
                    _targetBeforeSlowMo = null;
                }
                else
                {
                    SetSlowMotionTimeScale();
                }

            }
            // Unscaled time, so the lowered timeScale does not stretch the stage durations.
            _deltaTimeSinceSlowMo += Time.unscaledDeltaTime;
        }

        if (_freeMode && Input.GetButtonDown("Action"))
        {
            NextPlayer();
        }

        if (!Target)
        {
            return;
        }

        TrackPlayer();
    }

    void NextPlayer()
    {
        var players = IXTEVIO.Controllers.MultiplayerManager.Instance.ConnectedPlayers;
        // Pre-increments and wraps: with 3 players, index 2 becomes 3, which is not below the
        // count, so it goes back to 0. A player at 0 HP or less leaves Target unchanged until the
        // next press.
        _freeModePlayerIndex = (++_freeModePlayerIndex) >= players.Count ? 0 : _freeModePlayerIndex;
        var target = players[_freeModePlayerIndex];
        if (target.HP > 0)
        {
            Target = target.selfTransform;
        }
    }

    void LateUpdate()
    {
        if (UpdateMode == CameraUpdateMode.LateUpdate)
        {
            DoWork();
        }
    }

    void Update()
    {
        if (UpdateMode == CameraUpdateMode.Update)
        {
            DoWork();
        }
    }

    void FixedUpdate()
    {
        if (UpdateMode == CameraUpdateMode.FixedUpdate)
        {
            DoWork();
        }
    }

    void TrackPlayer()
    {
        float newX = Target.position.x;
        float newY = Target.position.y;

        newX = Mathf.Clamp(newX, MinBound.x, MaxBound.x);
        newY = Mathf.Clamp(newY, MinBound.y, MaxBound.y);

        // Example: with MinBound.x -5 and MaxBound.x 5, a target at x 8 puts the camera at x 5.
        // The z is kept so the camera's depth never changes.
        _transform.position = new Vector3(newX, newY, _transform.position.z);
    }

    void SetSlowMotionTimeScale()
    {
        Time.timeScale = _slowMoLevel == 1 ? SlowMotionTimeScale : SlowestMotionTimeScale;
        _deltaTimeSinceSlowMo = 0;
    }

    public void SlowMotionFocus(Transform focusTarget, bool final)
    {
        _camera.orthographicSize = FocusFOV;
        // From here DoWork runs from Update.
        UpdateMode = CameraUpdateMode.Update;
        ActivateSlowMotion(focusTarget, final ? 3 : 2);
    }

    public void SetFreeMode(bool freeMode)
    {
        _freeMode = freeMode;
        if (freeMode)
        {
            NextPlayer();
        }
    }

    public void ActivateSlowMotion(Transform tempTarget, int slowMoLevel = 1)
    {
        _targetBeforeSlowMo = Target;
        Target = tempTarget;
        _activateSlowMotion = true;
        _slowMoLevel = slowMoLevel;
        SetSlowMotionTimeScale();
    }

    [ContextMenu("Set Min Bound")]
    public void SetMinBound()
    {
        MinBound = transform.position;
    }

    [ContextMenu("Set Max Bound")]
    public void SetMaxBound()
    {
        MaxBound = transform.position;
    }
}
