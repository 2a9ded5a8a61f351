// In which of the frame's messages CameraFollow moves the camera
public enum CameraUpdateMode
{
    Update,
    LateUpdate,
    FixedUpdate
}
