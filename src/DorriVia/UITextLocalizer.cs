/*
 * Fills whichever of four assigned text components are set with a string from StringTable. This
 * happens once in Start for the selected entry and again on each ApplyLocalization call.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DorriVia {
    public class UITextLocalizer : MonoBehaviour {
        [Header("Text Components to set")]
        public Text text;
        public TMP_Text textMesh;
        public TMP_InputField inputFieldMesh;
        public InputField inputField;
        public StringTableEnum stringSelect;

        private void Start() {
            this.ApplyLocalization(this.stringSelect);
        }

        public void ApplyLocalization(StringTableEnum tableEnum) {


            string translatedText = StringTable.GetString(tableEnum);

            // An empty lookup leaves every component's current text unchanged. That covers a
            // missing entry, an empty value, or no table being loaded.
            if (!translatedText.Equals(string.Empty)) {
                if (this.text != null) {
                    this.text.text = translatedText;
                }
                if (this.textMesh != null) {
                    this.textMesh.text = translatedText;
                }
                if (this.inputFieldMesh != null) {
                    this.inputFieldMesh.text = translatedText;
                }
                if (this.inputField != null) {
                    this.inputField.text = translatedText;
                }
            }
        }
    }
}
