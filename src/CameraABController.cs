/*
 * Runs an automatic camera tour through every non-Manual camera, driven by the UI's start/stop,
 * loop and speed events. Starting hides the first-selected camera, builds the tour order and gives
 * one target at a time to CameraMovement. Each OnFinish advances the index until the last stop,
 * where looping reverses the list and travels back. Stopping shows the first-selected camera again
 * and hides the moving one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Enums;

public class CameraABController : MonoBehaviour
{
    public CameraMovement GetCurrentCamera { get => m_camera; }

    [SerializeField] private CameraABUIController m_cameraUI;
    [SerializeField] public CameraMovement m_camera;
    [SerializeField] private List<CameraBehaviour> m_cameras;

    private List<CameraBehaviour> m_orderedCameras;

    private bool m_loop;
    private bool m_inverse;

    private int m_cameraPosAux;

    [HideInInspector] public float Speed;

    void Start()
    {
        m_cameraUI.OnLoopChange += OnLoopChange;
        m_cameraUI.OnSpeedChange += OnSpeedChange;
        m_cameraUI.OnStartStopChange += OnStartStopChange;
        m_camera.OnFinish += OnFinishMovement;
        // The slider can fire during the UI's Awake, before these handlers are attached, so the
        // duration is seeded here from the saved loop time, or 5 as the UI does without a save.
        IxdeviaSave save = SingletonBehaviour<SaveController>.Instance.LoadValues();
        OnSpeedChange(save != null ? save.LoopTime : 5);
    }

    void OnStartStopChange(bool start)
    {
        if (start == true)
        {
            m_inverse = false;
            m_cameras.FirstOrDefault(f => f.DefaultValues.FirstSelected).gameObject.SetActive(false);

            DoMovement(m_inverse);
        }
        else
        {
            m_cameras.FirstOrDefault(f => f.DefaultValues.FirstSelected).gameObject.SetActive(true);
            m_camera.gameObject.SetActive(false);
        }
    }

    void DoMovement(bool inverse = false)
    {
        // This branches on the field m_inverse, not the parameter. A forward run rebuilds the tour
        // sorted by camera type, while a return run reverses the previous list in place so the
        // last stop becomes the start.
        if (m_inverse == false)
        {
            m_orderedCameras = m_cameras.Where(w => w.DefaultValues.Type != Enums.CameraType.Manual).OrderBy(o => o.DefaultValues.Type).ToList();
        }
        else
        {
            m_orderedCameras.Reverse();
        }

        // With fewer than two cameras nothing moves; otherwise the camera snaps to the first stop
        // and glides to the second.
        if(m_orderedCameras.Count >= 2)
        {
            m_cameraPosAux = 1;
            m_camera.ResetPos(m_orderedCameras[0].DefaultValues);
            MoveCamera(m_cameraPosAux);
        }
    }

    void OnSpeedChange(float value)
    {
        Speed = value;
        m_camera.ChangeDuration(this.Speed);
    }

    void OnLoopChange(bool value)
    {
        m_loop = value;
    }

    void OnFinishMovement()
    {
        // For example, with 3 stops, finishing at index 2 gives 3 > 2, so the tour ends, or with
        // loop on it runs back over the reversed list.
        if (m_cameraPosAux + 1 > m_orderedCameras.Count - 1)
        {
            if (m_loop == true)
            {
                m_inverse = !m_inverse;
                DoMovement(m_inverse);
            }
        }
        else
        {
            m_cameraPosAux++;
            MoveCamera(m_cameraPosAux);
        }

    }

    private void MoveCamera(int target)
    {
        m_camera.ChangeTarget(m_orderedCameras[target].DefaultValues);
    }
}
