// Stand-in for UnityEngine.UI.Toggle: a click flips isOn; a change of isOn calls onValueChanged's listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleEvent m_OnValueChanged;
        public ToggleEvent onValueChanged { get { return m_OnValueChanged ??= new ToggleEvent(); } }

        public bool isOn
        {
            get { return m_IsOn; }
            // Unlike Unity's Toggle, no group turns other toggles off and no graphic changes.
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Accepts(eventData)) isOn = !isOn;
        }
    }
}
