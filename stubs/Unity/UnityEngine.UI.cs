// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): a plain stand-in, not
// Unity's code. UnityStandIn.Engine shows these on the text screen and clicks buttons by name.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction inCall)
        {
            _listeners.Add(inCall);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        /// <summary>
        /// Calls the listeners that were there when the event began, even if one of them removes them.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
    }

    public class GraphicRaycaster : Behaviour
    {
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public bool interactable { get; set; } = true;

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}
