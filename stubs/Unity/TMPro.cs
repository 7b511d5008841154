// Stand-in for TextMesh Pro (TMPro): text and input field components, fields and events only.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        internal override string Describe() => "text " + StandIn.UiConsole.Quote(text);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        private string _text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public string text
        {
            get => _text;
            set
            {
                value = value ?? "";
                if (value == _text) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
        public bool isFocused => StandIn.UiConsole.focused == this;

        public void ActivateInputField()
        {
            if (isActiveAndEnabled && StandIn.UiConsole.Interactable(this)) StandIn.UiConsole.SetFocus(this);
        }

        void OnDisable() { if (isFocused) StandIn.UiConsole.focused = null; }
        internal override string Describe() => "input " + StandIn.UiConsole.Quote(text) + (isFocused ? ", focused" : "");
    }
}
