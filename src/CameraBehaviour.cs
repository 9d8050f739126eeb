using static Enums;
using UnityEngine;

/// <summary>
/// Holds one saved viewpoint. While Navigating, it drives mouse navigation each frame and writes
/// the resulting view back into DefaultValues.
/// </summary>
[RequireComponent(typeof(CameraNavigation))]
public class CameraBehaviour : MonoBehaviour
{
    /// <summary>Distância usada para ancorar o pivô de quem ainda não traz
    /// Pivot/Distance/Yaw/Pitch (JSON legado).</summary>
    private const float LEGACY_DEFAULT_DISTANCE = 20f;

    public CameraModel DefaultValues;

    private CameraNavigation m_navigation;
    private CameraState m_cameraState;

    public CameraNavigation Navigation { get => m_navigation; }

    void Awake()
    {
        m_navigation = GetComponent<CameraNavigation>();
    }

    public void ChangeState(CameraState state)
    {
        m_cameraState = state;
        gameObject.SetActive(true);
    }

    void Update()
    {
        // The None state disables the object, so Update stops until ChangeState reactivates it.
        switch (m_cameraState)
        {
            case CameraState.None:
                HandleNone();
                break;

            case CameraState.Navigating:
                HandleNavigating();
                break;

            case CameraState.Moving:
                HandleMoving();
                break;
        }
    }

    void HandleNone()
    {
        gameObject.SetActive(false);
    }

    void HandleMoving()
    {

    }

    void HandleNavigating()
    {
        m_navigation.UpdateCamera();
        // Copying back every frame keeps DefaultValues equal to what the viewer currently sees.
        m_navigation.GetView(DefaultValues);
    }

    public void Reset()
    {
        m_cameraState = CameraState.None;
        // Default view: pivot at (0, 0.5, 0), 20 units away, yaw 180, pitch 10.
        m_navigation.SetView(new Vector3(0, 0.5f, 0), LEGACY_DEFAULT_DISTANCE, 180, 10);
        m_navigation.GetView(DefaultValues);
        m_cameraState = CameraState.Navigating;
    }

    /// <summary>
    /// Inicializa a câmera a partir do modelo. Com Pivot/Distance/Yaw/Pitch no JSON, aplica
    /// essa vista diretamente. Em JSON legado (só Position/Angle), deriva a vista da pose,
    /// ancorando o pivô à frente da câmera a uma distância fixa.
    /// </summary>
    public void InitializeCamera(CameraModel model)
    {
        DefaultValues = model;
        if (m_navigation == null)
        {
            m_navigation = GetComponent<CameraNavigation>();
        }

        // Legacy models carry Distance 0. Their pivot is placed 20 units ahead of the saved pose,
        // and the derived fields are written into the model itself, so afterwards it counts as an
        // orbit view.
        if (!model.HasOrbitView)
        {
            CameraNavigation.ViewFromTransform(
                model.Position,
                model.Angle,
                LEGACY_DEFAULT_DISTANCE,
                out Vector3 pivot, out float distance, out float yaw, out float pitch);

            model.Pivot = pivot;
            model.Distance = distance;
            model.Yaw = yaw;
            model.Pitch = pitch;
        }

        m_navigation.SetView(model);
        // SetView clamps distance and pitch and wraps yaw, so reading back stores the limited
        // values.
        m_navigation.GetView(DefaultValues);
    }
}
