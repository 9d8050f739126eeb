/*
 * Restores the fog slider from the saved settings, defaulting to 0.2, and forwards every slider
 * change to OnFogChange.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisualizerUIController : MonoBehaviour
{
    [SerializeField] private Slider m_sliderFog;

    public System.Action<float> OnFogChange;

    void Awake()
    {
        // The listener is attached before the initial value is set. So restoring a value that
        // differs from the slider's current one already raises OnFogChange, reaching only handlers
        // assigned by then.
        m_sliderFog.onValueChanged.AddListener(OnFogChanged);

        IxdeviaSave save = SingletonBehaviour<SaveController>.Instance.LoadValues();
        m_sliderFog.value = save != null ? save.FogLevel : 0.2f;
    }

    private void OnFogChanged(float value)
    {
        OnFogChange?.Invoke(m_sliderFog.value);
    }
}

/// <summary>
/// An integer x, y pair, passed in lists to ObjectMatrix.AddMappedPixels.
/// </summary>
public class XY
{
    public int x;
    public int y;
    public XY(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
