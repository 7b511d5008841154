// Stand-in for Unity UI (UnityEngine.UI) with Canvas, CanvasGroup and RectOffset: fields and events only, no layout, no drawing, no UI raycasts.
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing here, unlike Unity, which brings all canvases up to date before returning.
        /// </summary>
        public static void ForceUpdateCanvases() { }
        internal override string Describe() => enabled ? "canvas enabled" : "canvas disabled";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        internal override string Describe() => "alpha " + StandIn.UiConsole.Num(alpha) + (interactable ? "" : ", not interactable") + (blocksRaycasts ? "" : ", lets touches through");
    }

    /// <summary>
    /// Only top is kept here; Unity's RectOffset also carries left, right and bottom.
    /// </summary>
    public class RectOffset
    {
        public int top { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// With no sprite this gives null, unlike Unity, which falls back to the material's main
        /// texture or else a plain white texture.
        /// </summary>
        public Texture mainTexture => sprite == null ? null : sprite.texture;
        internal override string Describe() => "color " + StandIn.UiConsole.Show(color) + (sprite == null ? "" : ", sprite " + (sprite.name != "" ? sprite.name : sprite.rect.width + "x" + sprite.rect.height));
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        internal override string Describe() => "text " + StandIn.UiConsole.Quote(text);
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        internal override string Describe() => StandIn.UiConsole.Interactable(this) ? "button" : "button, not interactable";
    }

    public class InputField : Selectable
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
        void OnDisable() { if (StandIn.UiConsole.focused == this) StandIn.UiConsole.focused = null; }
        internal override string Describe() => "input " + StandIn.UiConsole.Quote(text) + (StandIn.UiConsole.focused == this ? ", focused" : "");
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        internal override string Describe() => "padding top " + padding.top;
    }

    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing here, unlike Unity, which recalculates the layout of this root and its
        /// children at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace StandIn
{
    // The console's hands on the UI: a tap reaches a Selectable only if it is active, interactable
    // (with its parent canvas groups) and not under a disabled canvas or a group that lets touches through.
    internal static class UiConsole
    {
        internal static Selectable focused;

        internal static bool Click(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            if (button == null) return false;
            Reachable(button);
            button.onClick.Invoke();
            return true;
        }

        internal static bool Type(GameObject go, string text)
        {
            Selectable field = Field(go);
            if (field == null) return false;
            Reachable(field);
            if (field is TMP_InputField tmp) tmp.text = text; else ((InputField)field).text = text;
            return true;
        }

        internal static bool Focus(GameObject go)
        {
            Selectable field = Field(go);
            if (field == null) return false;
            Reachable(field);
            SetFocus(field);
            return true;
        }

        static Selectable Field(GameObject go) => (Selectable)go.GetComponent<TMP_InputField>() ?? go.GetComponent<InputField>();

        internal static void SetFocus(Selectable field)
        {
            focused = field;
            if (EventSystem.current != null) EventSystem.current.currentSelectedGameObject = field == null ? null : field.gameObject;
        }

        internal static bool Interactable(Selectable s)
        {
            if (!s.interactable) return false;
            for (Transform t = s.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return true;
        }

        static void Reachable(Selectable s)
        {
            if (!s.isActiveAndEnabled) throw new InvalidOperationException(s.name + " is inactive");
            if (!Interactable(s)) throw new InvalidOperationException(s.name + " is not interactable");
            for (Transform t = s.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) throw new InvalidOperationException(s.name + " takes no touches (canvas group on " + t.name + ")");
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) throw new InvalidOperationException(s.name + " is hidden (canvas " + t.name + " disabled)");
            }
        }

        internal static string Num(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);
        internal static string Show(Color c) => "(" + Num(c.r) + ", " + Num(c.g) + ", " + Num(c.b) + (c.a == 1 ? "" : ", " + Num(c.a)) + ")";
        internal static string Quote(string s) => "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
    }
}
