// Stand-in for Unity's UnityEngine.UI: the Image, Text and Button components that the game's scripts use.
using System;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        /// <summary>A property, so that a clone starts with no listeners.</summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            event Action _listeners;

            public void AddListener(Action call) { _listeners += call; }
            public void Invoke() { _listeners?.Invoke(); }
        }
    }
}
