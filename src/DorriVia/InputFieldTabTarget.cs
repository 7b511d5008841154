using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DorriVia
{
    /// <summary>
    /// While this field has focus, Tab focuses targetInputField and Enter clicks confirmButton.
    /// targetInputField must be assigned.
    /// </summary>
    [RequireComponent(typeof(TMP_InputField))]
    public class InputFieldTabTarget : MonoBehaviour
    {
        public TMP_InputField targetInputField;

        public Button confirmButton;

        private TMP_InputField inputField;

        private bool focused = false;

        private void Awake()
        {
            inputField = GetComponent<TMP_InputField>();
        }

        private void Update()
        {
            if (focused)
            {
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    targetInputField.ActivateInputField();
                }

                if (confirmButton != null)
                {
                    if (Input.GetKeyDown(KeyCode.Return))
                    {
                        confirmButton.onClick.Invoke();
                    }
                } 
            }

            // Focus is read after the key handling, so the field that Tab has just focused does
            // not handle the same Tab in this frame.
            CheckFocus();
        }

        // Overcoming issue with tab key:
        // after pressing tab and focusing a new input field
        // upon calling isFocused I would still get back true from
        // the previously focused input field. Checking for !isFocused
        // when we know it is actually focused resolves this issue.
        private void CheckFocus()
        {
            if(!focused)
            {
                if(inputField.isFocused)
                {
                    focused = true;
                }
            } else
            {
                if (!inputField.isFocused)
                {
                    focused = false;
                }
            }
        }
    }
}
