// Stands in for UnityEngine.EventSystems.EventSystem: holds the drag threshold.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public int m_DragThreshold = 10;
        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }
    }
}
