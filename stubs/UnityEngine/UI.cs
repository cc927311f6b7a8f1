// Stand-ins for Unity's UI components (Button, Text, Image, Toggle, Dropdown) and UnityEvent. They
// keep state and call their listeners; nothing is drawn. UnityEvent keeps the listeners that the scene
// wires (Unity's persistent calls) apart from those added by code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        private readonly List<TAction> persistentCalls = new List<TAction>();
        private readonly List<TAction> calls = new List<TAction>();

        public void AddPersistentListener(TAction call)
        {
            persistentCalls.Add(call);
        }

        public void AddListener(TAction call)
        {
            calls.Add(call);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        protected TAction[] Calls
        {
            get { return persistentCalls.Concat(calls).ToArray(); }
        }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Calls)
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls)
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field: setting it calls no listener, unlike Unity, whose isOn setter raises
        /// onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private int m_Value;

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>
        /// Setting another value tells the listeners.
        /// </summary>
        public int value
        {
            get { return m_Value; }
            // There is no clamping: a value outside the options is kept and sent. Unity clamps it
            // to the option range and ignores sets when there are no options.
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        /// <summary>
        /// Nothing is drawn, so there is no caption to refresh.
        /// </summary>
        public void RefreshShownValue()
        {
        }
    }
}
