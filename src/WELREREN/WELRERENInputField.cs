/*
 * Wraps the input field plugin with plain C# events. Submit fires only when editing ends through
 * the keyboard's done action. TextChanged forwards every value change, and InputfieldClicked fires
 * on pointer up. Listeners are attached in Awake and detached in OnDestroy, and the text area
 * layout comes from two serialized rect transforms.
 */
using TMPro;
using System;
using AdvancedInputFieldPlugin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace WELREREN
{
    // it only supports 1 input field with limited config
    // it uses advanced input field plugin : https://connect.unity.com/mlink/96619_216237
    [RequireComponent(typeof(RectTransform))]
    public class WELRERENInputField : AdvancedInputField
    {
        
        [SerializeField]
        private RectTransform _textAreaTransform;
        
        [SerializeField]
        private RectTransform _textContentTransform;
        
        public Action OnSubmit;
        public OnTextChangedDelegate OnTextChanged;
        public delegate void OnTextChangedDelegate(string text);
        
        public Action OnInputfieldClicked;

        private void RaiseOnSubmit()
        {
            OnSubmit?.Invoke();
        }
        
        private void RaiseOnTextChanged(string newValue)
        {
            OnTextChanged?.Invoke(newValue);
        }

        public string text
        {
            get => Text;
            set => Text = value;
        }

        /// <summary>
        /// This empty override means the base sizing logic is skipped for this field, as is the
        /// alignment logic in the next override.
        /// </summary>
        protected override void UpdateSize(TextRenderer textRenderer)
        {
            
        }
        
        protected override void UpdateTextAlignment(TextRenderer textRenderer)
        {
            
        }

        public override RectTransform TextAreaTransform => _textAreaTransform;
        public override RectTransform TextContentTransform => _textContentTransform;
        protected override void Awake()
        {
            OnEndEdit.AddListener(OnEditEnd);
            OnValueChanged.AddListener(RaiseOnTextChanged);
        }

        /// <summary>
        /// Initialisation runs before the base Start, so it is in place when the base start-up code
        /// executes.
        /// </summary>
        protected override void Start()
        {
            InitializeInputField();
            base.Start();
        }
        
        protected override void OnDestroy()
        {
            OnEndEdit.RemoveListener(OnEditEnd);
            OnValueChanged.RemoveListener(RaiseOnTextChanged);
            
            base.OnDestroy();
        }

        /// <summary>
        /// Any other end reason finishes editing without raising OnSubmit.
        /// </summary>
        public void OnEditEnd(string text, EndEditReason endEditReason)
        {
            if (endEditReason == EndEditReason.KEYBOARD_DONE)
            {
                RaiseOnSubmit();
            }
        }

        private void RaiseOnInputfieldClicked()
        {
            OnInputfieldClicked?.Invoke();
        }
        
        /// <summary>
        /// The click event is raised before the base handler, so listeners run ahead of the field's
        /// own pointer-up handling.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            RaiseOnInputfieldClicked();
            base.OnPointerUp(eventData);
        }
    }
}
