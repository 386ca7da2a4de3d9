// Stand-in for UnityEngine.UI.Button: a click on an active, interactable button calls onClick's listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        // Listeners wired in the scene are copied by Instantiate, retargeted to the clone (as for all widget events here).
        ButtonClickedEvent m_OnClick;
        public ButtonClickedEvent onClick { get { return m_OnClick ??= new ButtonClickedEvent(); } }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Accepts(eventData)) onClick.Invoke();
        }
    }
}
