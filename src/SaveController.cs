/*
 * Persists viewer settings under the name "Save". Disabling the component writes the cameras, loop
 * time and fog level through SaveManager, and LoadValues reads the file once and caches it in
 * Save.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveController : SingletonBehaviour<SaveController>
{
    private const string SAVE_NAME = "Save";
    [SerializeField] private CamerasController m_cameraController;
    [SerializeField] private CameraABController m_cameraABController;
    [SerializeField] private Slider m_fogSlider;
    
    [SerializeField] private zenvivel.Toggle m_showRibaltaMovingPanelBeam;
    

    public IxdeviaSave Save;

    void OnDisable()
    {
        IxdeviaSave save = new IxdeviaSave()
        {
            Cameras = m_cameraController.GetCameras(),
            LoopTime = m_cameraABController.Speed,
            FogLevel = m_fogSlider.value,
        };

        SaveManager.Save(save, SAVE_NAME);
    }

    public IxdeviaSave LoadValues()
    {
        // After the first load, the cached object is returned even if OnDisable has since written
        // a newer file. With no cache and no file, the result is null.
        if (Save == null && SaveManager.FileExist(SAVE_NAME))
        {
            Save = SaveManager.Load<IxdeviaSave>(SAVE_NAME);
            return Save;
        }
        else if (Save != null)
        {
            return Save;
        }
        else
        {
            return null;
        }
    }
}
