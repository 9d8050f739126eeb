/// <summary>
/// Enums shared by the viewpoints and the tour; used through `using static Enums`.
/// </summary>
public static class Enums
{
    // One value for each viewpoint of the scene; saved with the viewpoint's model.
    public enum Camera
    {
        Camera1,
        Camera2,
        Camera3
    }

    // The tour sorts by this order and leaves Manual out.
    public enum CameraType
    {
        Manual,
        A,
        B
    }

    public enum CameraState
    {
        None,
        Navigating,
        Moving
    }
}
