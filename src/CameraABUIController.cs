/*
 * Connects the speed slider and the start/stop and loop toggles to the events CameraABController
 * subscribes to, and keeps the slider label showing the value in seconds with one decimal.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class CameraABUIController : MonoBehaviour
{

    [SerializeField] private Slider m_sliderSpeeed;
    [SerializeField] private zenvivel.Toggle m_startStop;
    [SerializeField] private zenvivel.Toggle m_loop;
    [SerializeField] private TextMeshProUGUI m_sliderText;

    public Action<bool> OnStartStopChange;
    public Action<bool> OnLoopChange;
    public Action<float> OnSpeedChange;


    private void Awake()
    {
        // The listener is added before the saved loop time (or 5) is written, so that write can
        // refresh the label through OnSliderChanged, even though OnSpeedChange may have no
        // subscriber yet.
        m_sliderSpeeed.onValueChanged.AddListener(OnSliderChanged);

        IxdeviaSave save = SingletonBehaviour<SaveController>.Instance.LoadValues();
        m_sliderSpeeed.value = save != null ? save.LoopTime : 5;
        m_startStop.OnChangeValue.AddListener(OnChangeStartStop);
        m_loop.OnChangeValue.AddListener(OnChangeLoop);
    }

    void OnChangeLoop()
    {
        OnLoopChange?.Invoke(m_loop.IsOn);
    }

    void OnChangeStartStop()
    {
        OnStartStopChange?.Invoke(m_startStop.IsOn);
    }

    void OnSliderChanged(float value)
    {
        m_sliderText.text = value.ToString("0.0") + "s";

        OnSpeedChange?.Invoke(m_sliderSpeeed.value);
    }
}
