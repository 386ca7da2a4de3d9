// Stand-in for UnityEngine.UI.Button: a click on an active, interactable button calls onClick's listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        // Listeners are added at run time and are not copied by Instantiate (as for all widget events here).
        [System.NonSerialized] ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick { get { return m_OnClick ??= new ButtonClickedEvent(); } }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Accepts(eventData)) onClick.Invoke();
        }
    }
}
