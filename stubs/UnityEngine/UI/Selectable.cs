// Stand-in for UnityEngine.UI selectables (Selectable, Button, Toggle): listeners, interactable state, host clicks.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        // Like Unity: a disabled CanvasGroup above the selectable makes it non-interactable too.
        public bool IsInteractable()
        {
            // Unlike Unity, a CanvasGroup with ignoreParentGroups set does not end this walk up
            // the parents.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                    return false;
            }
            return m_Interactable;
        }

        protected bool CanBeClicked() { return isActiveAndEnabled && IsInteractable(); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// The event data is ignored, here and in Toggle; Unity reacts only to the left pointer
        /// button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeClicked())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                // A group's last toggle that is on can't be switched off here; Unity blocks this
                // only when allowSwitchOff is false.
                if (!value && m_Group != null && !m_Group.ActiveToggles().Any(t => t != this))
                    return;
                m_IsOn = value;
                if (value && m_Group != null)
                    m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                    m_Group.RegisterToggle(this);
            }
        }

        private void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }

        private void OnDestroy() { if (m_Group != null) m_Group.UnregisterToggle(this); }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (CanBeClicked())
                isOn = !isOn;
        }
    }
}
