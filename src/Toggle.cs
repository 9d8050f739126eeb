using UnityEngine;
using UnityEngine.Events;

namespace zenvivel
{
    /// <summary>
    /// Two-state button: each click flips IsOn and then raises OnChangeValue.
    /// </summary>
    public class Toggle : MonoBehaviour
    {
        public bool IsOn;
        public UnityEvent OnChangeValue = new UnityEvent();

        public void OnClick()
        {
            IsOn = !IsOn;
            OnChangeValue.Invoke();
        }
    }
}
