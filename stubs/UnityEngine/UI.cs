// Stand-in for the Unity engine: the UI controls that src/ uses. A changed value calls the listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg)
        {
            foreach (Action<T0> call in listeners.ToArray())
            {
                call(arg);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    /// <summary>
    /// The value shared by Slider and Toggle.
    /// </summary>
    public class ValueControl<T> : Selectable
    {
        private T current;

        public UnityEvent<T> onValueChanged = new UnityEvent<T>();

        protected T Current
        {
            get => current;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(current, value))
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : ValueControl<float>
    {
        public float value
        {
            get => Current;
            // The value is not clamped, unlike Unity, whose Slider keeps it between minValue and
            // maxValue.
            set => Current = value;
        }
    }

    public class Toggle : ValueControl<bool>
    {
        public bool isOn
        {
            get => Current;
            set => Current = value;
        }
    }
}
