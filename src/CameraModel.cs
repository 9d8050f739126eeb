using UnityEngine;

[System.Serializable]
public class CameraModel
{
    public Enums.Camera Camera;
    public Enums.CameraType Type;
    public bool FirstSelected;

    /// <summary>Posição da câmera (world); é o que o JSON legado traz no lugar da vista orbital.</summary>
    public Vector3 Position;
    /// <summary>
    /// Euler angles in degrees, as read from the Transform by GetView.
    /// </summary>
    public Vector3 Angle;

    /// <summary>Pivô orbital.</summary>
    public Vector3 Pivot;

    /// <summary>Distância do pivô. > 0 ⇒ vista orbital (Pivot/Distance/Yaw/Pitch).</summary>
    public float Distance;
    /// <summary>
    /// Degrees. Together with Pivot and Distance these define the view given to
    /// CameraNavigation.ApplyView.
    /// </summary>
    public float Yaw;
    public float Pitch;

    /// <summary>Verdadeiro quando o modelo traz a vista orbital; JSON legado tem Distance = 0.</summary>
    public bool HasOrbitView => Distance > 0f;
}
