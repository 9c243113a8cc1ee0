// Stand-in for FairyGUI's events: EventDispatcher, EventListener (parameterless handlers, Call fires them in order) and the delegates the game uses.
namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void ListItemRenderer(int index, GObject item);
    public delegate void PlayCompleteCallback();
    public delegate void TransitionHook();

    public class EventDispatcher
    {
    }

    public class EventListener
    {
        EventCallback0 callbacks;
        bool dispatching;

        public EventDispatcher owner { get; }
        public string type { get; }

        public EventListener(EventDispatcher owner, string type)
        {
            this.owner = owner;
            this.type = type;
        }

        // as FairyGUI: adding the same handler twice keeps one copy
        public void Add(EventCallback0 callback)
        {
            callbacks -= callback;
            callbacks += callback;
        }

        public void Remove(EventCallback0 callback)
        {
            callbacks -= callback;
        }

        public void Clear()
        {
            callbacks = null;
        }

        // runs the handlers in the order they were added; a re-entrant call while dispatching is ignored, as in FairyGUI
        public bool Call()
        {
            if (dispatching || callbacks == null) return false;
            dispatching = true;
            try { callbacks(); }
            finally { dispatching = false; }
            return false;
        }
    }
}
