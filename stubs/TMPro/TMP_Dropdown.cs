// Stand-in for TMPro.TMP_Dropdown: a list of options and the chosen one (value). A change of value calls
// onValueChanged's listeners and shows the option in captionText. The stand-in has no pop-up list: a click
// chooses the next option (after the last, the first).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [System.Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        public TMP_Text captionText;
        DropdownEvent m_OnValueChanged;
        public DropdownEvent onValueChanged { get { return m_OnValueChanged ??= new DropdownEvent(); } }

        // Setting the list shows the chosen option again, as the engine does.
        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        void RefreshShownValue()
        {
            if (captionText != null && m_Value < m_Options.Count) captionText.text = m_Options[m_Value].text;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Accepts(eventData) && m_Options.Count > 0) value = (m_Value + 1) % m_Options.Count;
        }
    }
}
