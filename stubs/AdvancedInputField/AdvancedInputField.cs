// Stand-in for Advanced Input Field (AdvancedInputFieldPlugin): the input field keeps its text and placeholder, runs
// OnValueChanged when the text is set and OnEndEdit when editing ends (ManualDeselect). There is no on-screen keyboard:
// NativeKeyboardManager reports no keyboard height.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdvancedInputFieldPlugin
{
    public enum EndEditReason { KEYBOARD_DONE, PROGRAMMATIC_DESELECT }

    /// <summary>Draws the field's text (nothing is drawn headless).</summary>
    public class TextRenderer : MonoBehaviour
    {
    }

    public class AdvancedInputField : Selectable, IPointerUpHandler
    {
        [Serializable]
        public class ValueChangedEvent : UnityEvent<string> { }

        [Serializable]
        public class EndEditEvent : UnityEvent<string, EndEditReason> { }

        [SerializeField] private string text = string.Empty;
        [SerializeField] private string placeholderText = string.Empty;
        [SerializeField] private ValueChangedEvent onValueChanged = new ValueChangedEvent();
        [SerializeField] private EndEditEvent onEndEdit = new EndEditEvent();
        [SerializeField] private TextRenderer textRenderer;
        private bool initialized;
        private bool selected;

        public ValueChangedEvent OnValueChanged => onValueChanged;

        public EndEditEvent OnEndEdit => onEndEdit;

        /// <summary>Setting a new text runs OnValueChanged.</summary>
        public string Text
        {
            get => text;
            set
            {
                string v = value ?? string.Empty;
                if (v == text) return;
                text = v;
                if (initialized) UpdateSize(textRenderer);
                onValueChanged.Invoke(v);
            }
        }

        public string PlaceHolderText
        {
            get => placeholderText;
            set => placeholderText = value ?? string.Empty;
        }

        public virtual RectTransform TextAreaTransform => transform as RectTransform;

        public virtual RectTransform TextContentTransform => transform as RectTransform;

        protected override void Start()
        {
            base.Start();
            InitializeInputField();
        }

        public void InitializeInputField()
        {
            if (initialized) return;
            initialized = true;
            UpdateTextAlignment(textRenderer);
            UpdateSize(textRenderer);
        }

        protected virtual void UpdateSize(TextRenderer textRenderer)
        {
        }

        protected virtual void UpdateTextAlignment(TextRenderer textRenderer)
        {
        }

        /// <summary>Starts editing.</summary>
        public override void Select()
        {
            base.Select();
            selected = true;
        }

        /// <summary>Starts editing with the whole text selected.</summary>
        public void SelectCurrentEnteredText()
        {
            Select();
        }

        /// <summary>Ends editing (when editing) and runs OnEndEdit with the text and the reason.</summary>
        public void ManualDeselect(EndEditReason reason = EndEditReason.PROGRAMMATIC_DESELECT)
        {
            if (!selected) return;
            selected = false;
            onEndEdit.Invoke(text, reason);
        }

        /// <summary>A tap on an interactable field starts editing.</summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) Select();
        }
    }

    public static class NativeKeyboardManager
    {
        private static event Action<int> KeyboardHeightChanged;

        /// <summary>Height of the on-screen keyboard in pixels: 0, there is none.</summary>
        public static int KeyboardHeight { get; private set; }

        public static bool isKeyboardHeightSet { get; private set; }

        public static void AddKeyboardHeightChangedListener(Action<int> listener) => KeyboardHeightChanged += listener;

        public static void RemoveKeyboardHeightChangedListener(Action<int> listener) => KeyboardHeightChanged -= listener;
    }
}
