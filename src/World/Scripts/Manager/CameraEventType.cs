/// <summary>
/// Names the start and the end of a camera transition.
/// </summary>
public enum CameraEventType
{
    TransitionStart,
    TransitionComplete,
}
