// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): Canvas and the uGUI widgets the game uses (Text, InputField), keeping their state.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        string m_text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public Text textComponent { get; set; }
        public bool isFocused { get; private set; }
        public string text
        {
            get => m_text;
            set
            {
                var v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_text) return;
                m_text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_text); }
        /// <summary>
        /// isFocused becomes true at once here. In Unity, selecting an InputField only activates it
        /// on a later LateUpdate, and isFocused stays false until then.
        /// </summary>
        public override void Select() { base.Select(); isFocused = true; }
        /// <summary>What a user's typing does: sets the text (raising onValueChanged) and ends the edit (onEndEdit).</summary>
        public void Type(string value) { isFocused = true; text = value; DeactivateInputField(); }
    }
}
