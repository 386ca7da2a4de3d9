// Stand-in for UnityEngine.UI.Slider (left to right): value kept within [minValue, maxValue] (whole if
// wholeNumbers); a change calls onValueChanged's listeners; pressing or dragging sets the value from where
// the pointer is along the slider's rect.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_MinValue;
        float m_MaxValue = 1f;
        bool m_WholeNumbers;
        float m_Value;
        SliderEvent m_OnValueChanged;
        public SliderEvent onValueChanged { get { return m_OnValueChanged ??= new SliderEvent(); } }

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        public void OnPointerDown(PointerEventData eventData) { FromPointer(eventData); }
        public void OnDrag(PointerEventData eventData) { FromPointer(eventData); }

        void FromPointer(PointerEventData eventData)
        {
            RectTransform rt = transform as RectTransform;
            if (!Accepts(eventData) || rt == null) return;
            Rect r = GraphicRaycaster.ScreenRect(rt);
            // Unity's Slider measures along its handle or fill container rather than its own rect,
            // and a press on the handle keeps the value instead of jumping.
            if (r.width > 0) value = Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.InverseLerp(r.xMin, r.xMax, eventData.position.x));
        }
    }
}
