// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system (current selection) and the UI behaviour base.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        /// <summary>The last enabled event system.</summary>
        public static EventSystem current
        {
            get => s_current ? s_current : (s_current = Object.FindObjectOfType<EventSystem>());
            set => s_current = value;
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() { s_current = this; }
    }
}
