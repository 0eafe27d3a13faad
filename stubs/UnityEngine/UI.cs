// Stand-in for the Unity engine's UI and event types (written for this project, no engine runs here): they hold
// their state; a Button's onClick runs its listeners and a ScrollRect drag moves its content.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }
    }

    /// <summary>A drag moves the content; the velocity it gives dies away over the following frames.</summary>
    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public Vector2 velocity;

        public void Drag(Vector2 delta)
        {
            content.localPosition += (Vector3)delta;
            velocity = delta / Math.Max(Time.unscaledDeltaTime, 1f / 60f);
        }

        private void Update()
        {
            velocity = velocity * (float)Math.Pow(0.135, Time.unscaledDeltaTime);
            if (velocity.magnitude < 1f)
            {
                velocity = Vector2.zero;
            }
        }
    }
}
