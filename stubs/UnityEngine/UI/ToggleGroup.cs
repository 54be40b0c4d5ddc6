// Stand-in for UnityEngine.UI.ToggleGroup: keeps at most one of its toggles on.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class ToggleGroup : MonoBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        /// <summary>
        /// Unlike Unity, this does not throw for a toggle outside the group.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles.ToArray())
                if (other != toggle)
                    other.isOn = false;
        }

        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t != null && t.isOn); }
    }
}
