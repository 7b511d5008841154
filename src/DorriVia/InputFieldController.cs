/*
 * Moves a vertical layout up while the Android soft keyboard covers the focused TMP input field,
 * and moves it back once no field is focused and the keyboard is gone. Update records the focused
 * field each frame. A coroutine started in Start alternates between waiting for focus and waiting
 * for focus to go. On focus it measures the field and the keyboard and lowers the layout group's
 * top padding. Keyboard height comes from the Android view's visible display frame, scaled into
 * canvas units by a factor computed once in Start.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.UI;


namespace DorriVia {
    [RequireComponent(typeof(VerticalLayoutGroup))]
    public class InputFieldController : MonoBehaviour {
        /// <summary>
        /// Falls back to BasicsApp.root.mainCanvas in Start when left unassigned.
        /// </summary>
        public Canvas mainCanvas;
        public TMP_InputField[] inputFields;
        LayoutGroup layoutGroup;
        TMP_InputField currentlyFocused;
        float inputFieldYPos, inputFieldHeight;
        /// <summary>
        /// Canvas units per screen pixel. For example, a canvas 1920 units tall on a 1080-pixel
        /// screen gives about 1.78.
        /// </summary>
        float screenSizeFactor;
        /// <summary>
        /// Top padding as it was at Start, restored when the keyboard closes.
        /// </summary>
        int originalLayoutPosition;

        void Awake() {
            this.layoutGroup = this.GetComponent<VerticalLayoutGroup>();
        }

        private void Start() {
            // Forces a layout pass so the canvas rect height is current before the scale factor is
            // taken from it.
            Canvas.ForceUpdateCanvases();

            if (this.mainCanvas == null) {
                this.mainCanvas = BasicsApp.root.mainCanvas;
            }

            screenSizeFactor = mainCanvas.GetComponent<RectTransform>().rect.height / Screen.height;
            originalLayoutPosition = this.layoutGroup.padding.top;
            StartCoroutine(UpdateCanvasHeight());
        }

        void Update() {
            // Yields null when no field is focused. If several report focus, only the first in the
            // array counts.
            currentlyFocused = inputFields.FirstOrDefault(CheckFocus);
        }

        void OnInputFieldClicked() {
            if (currentlyFocused != null) {
                inputFieldYPos = currentlyFocused.GetComponent<RectTransform>().position.y;
                inputFieldHeight = currentlyFocused.GetComponent<RectTransform>().rect.size.y;
            }
        }

        /// <summary>
        /// Runs for the component's lifetime, since stop is never changed.
        /// </summary>
        IEnumerator UpdateCanvasHeight() {
            int stop = 0;
            while (stop == 0) {
                if (currentlyFocused) {
                    this.OnInputFieldClicked();

                    // Measuring before the keyboard reports a height would give no overlap.
                    yield return new WaitUntil(() => this.GetKeyboardHeight() > 0);
                    // Example with factor 2: keyboard 800, field y 300 and height 100 give 800 -
                    // 600 + 200 = 400, so the padding drops by 400.
                    float overlap = GetKeyboardHeight() - (inputFieldYPos * screenSizeFactor) + (inputFieldHeight * screenSizeFactor);

                    if (overlap > 0) {
                        // The overlap is truncated to whole units. A negative top padding pulls
                        // the content upward.
                        this.layoutGroup.padding.top = originalLayoutPosition - (int) overlap;
                        // Rebuilds at once so the shift shows this frame rather than at the next
                        // layout pass.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(this.GetComponent<RectTransform>());
                    }

                    // If focus moves straight to another field, currentlyFocused never becomes
                    // null, so the current shift is kept.
                    yield return new WaitUntil(() => currentlyFocused == null);

                } else {
                    // The threshold of 10 allows a small leftover difference between the screen
                    // and the visible frame while no keyboard is shown.
                    yield return new WaitUntil(() => this.GetKeyboardHeight() < 10);
                    if (this.GetKeyboardHeight() < 10) {
                        this.layoutGroup.padding.top = originalLayoutPosition;
                        LayoutRebuilder.ForceRebuildLayoutImmediate(this.GetComponent<RectTransform>());
                    }

                    yield return new WaitUntil(() => currentlyFocused != null);

                }

                // Waits one frame before the next round starts.
                yield return null;
            }
        }

        bool CheckFocus(TMP_InputField inputField) {
            if (inputField.isFocused) {
                return true;
            }
            return false;
        }

        float GetKeyboardHeight() {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                
                // Get the AndroidJavaObject from Unity Player/Activity/Window/View
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject unityPlayerObject = currentActivity.Get<AndroidJavaObject>("mUnityPlayer");
                AndroidJavaObject view = unityPlayerObject.Call<AndroidJavaObject>("getView");
                
                // Create an Android rectangle object
                using (AndroidJavaObject visibleFrame = new AndroidJavaObject("android.graphics.Rect"))
                {
                    // Get the view visible dimensions to Android rectangle
                    view.Call("getWindowVisibleDisplayFrame", visibleFrame);
                    // Pixels hidden below the visible frame, in canvas units. For example, a
                    // 1920-pixel screen with a 1100-pixel visible frame gives 820 times
                    // screenSizeFactor.
                    var keyboardHeight = (Screen.height - visibleFrame.Call<int>("height")) * screenSizeFactor;
                    return keyboardHeight;
                }
            }
        }
    }
}
