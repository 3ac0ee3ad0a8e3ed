// Stand-in for Unity's UI (UnityEngine.UI) and its events (UnityEngine.Events): data holders with the members the
// scripts and the start use (Button with onClick and interactable, Text, Image, InputField, ScrollRect). No layout,
// no drawing, no input: the start presses a button by invoking its onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Listeners added in code are not serialised: a cloned button starts with none.
        [NonSerialized] private List<UnityAction> listeners;

        public void AddListener(UnityAction call)
        {
            if (listeners == null)
                listeners = new List<UnityAction>();
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            if (listeners != null)
                listeners.Clear();
        }

        /// <summary>
        /// Calls only listeners added in code; Unity's UnityEvent also calls the listeners
        /// serialised in the inspector.
        /// </summary>
        public void Invoke()
        {
            if (listeners == null)
                return;
            foreach (var call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// Returns null when no material is set; Unity's Graphic falls back to its default material
        /// instead.
        /// </summary>
        public Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] protected bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Reads only the flag; Unity's Selectable also returns false when an enclosing CanvasGroup
        /// disallows interaction.
        /// </summary>
        public bool IsInteractable()
        {
            return m_Interactable;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private bool m_Inertia = true;

        public bool inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }
    }
}
