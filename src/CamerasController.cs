using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Enums;

/// <summary>
/// Holds the viewpoints. On Start the saved views come back (the others are reset); the first
/// selected viewpoint is then the one shown and navigated, and the others wait hidden.
/// </summary>
public class CamerasController : MonoBehaviour
{
    [SerializeField] private List<CameraBehaviour> m_cameras;

    void Start()
    {
        IxdeviaSave save = SingletonBehaviour<SaveController>.Instance.LoadValues();
        foreach (CameraBehaviour camera in m_cameras)
        {
            // Um save antigo (so Position/Angle) tambem serve: InitializeCamera converte.
            CameraModel model = save != null && save.Cameras != null
                ? save.Cameras.FirstOrDefault(f => f != null && f.Camera == camera.DefaultValues.Camera)
                : null;
            if (model != null)
                camera.InitializeCamera(model);
            else
                camera.Reset();
        }
        ShowSelected();
    }

    /// <summary>
    /// The models as they are saved; each is kept up to date by its viewpoint while navigating.
    /// </summary>
    public List<CameraModel> GetCameras()
    {
        return m_cameras.Select(s => s.DefaultValues).ToList();
    }

    /// <summary>
    /// The camera buttons: the clicked viewpoint becomes the only first selected one, so the tour
    /// and the next start come back to it.
    /// </summary>
    public void SelectCamera(CameraBehaviour selected)
    {
        foreach (CameraBehaviour camera in m_cameras)
            camera.DefaultValues.FirstSelected = camera == selected;
        ShowSelected();
    }

    void ShowSelected()
    {
        CameraBehaviour selected = m_cameras.FirstOrDefault(f => f.DefaultValues.FirstSelected);
        foreach (CameraBehaviour camera in m_cameras)
            camera.ChangeState(camera == selected ? CameraState.Navigating : CameraState.None);
    }
}
