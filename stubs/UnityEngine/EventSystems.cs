// Stand-in for UnityEngine.EventSystems: pointer handlers, events and the input module that the game reads.
using System;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;

        void Awake()
        {
            current = this;
        }
    }

    public class StandaloneInputModule : MonoBehaviour
    {
        PointerEventData last = new PointerEventData();

        /// <summary>The Player hands each pointer event here, as Unity's input module keeps the last one.</summary>
        public void Remember(PointerEventData data) { last = data; }

        /// <summary>
        /// The pointer id is ignored, and the last remembered event is returned, or an empty one
        /// before any. Unity's module looks the data up per id and gives null when there is none.
        /// </summary>
        protected PointerEventData GetLastPointerEventData(int id) { return last; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        public static EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool any = false;
            foreach (Component c in target.GetComponents())
            {
                if (!(c is T handler) || (c is Behaviour b && !b.enabled)) continue;
                Engine.Run(() => functor(handler, eventData));
                any = true;
            }
            return any;
        }
    }
}
