// Stand-in for Unity's uGUI slider and event system (UnityEngine.UI, UnityEngine.EventSystems): values only, nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float> { }
        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();
        float m_min, m_max = 1f, m_value;
        public float minValue { get => m_min; set { m_min = value; Set(m_value, true); } }
        public float maxValue { get => m_max; set { m_max = value; Set(m_value, true); } }
        // Clamped to minValue..maxValue; a change raises onValueChanged.
        public float value { get => m_value; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float v, bool notify)
        {
            v = Mathf.Clamp(v, m_min, m_max);
            if (v == m_value) return;
            m_value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        // Set by the host: whether the pointer is over UI.
        public bool pointerOverGameObject;
        public bool IsPointerOverGameObject() => pointerOverGameObject;
        public bool IsPointerOverGameObject(int pointerId) => pointerOverGameObject;
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
    }
}
