/*
 * Sizes this element to uiController.cellSize. A coroutine waits until that size is non-zero, then
 * sets the RectTransform width and the LayoutElement minimums and preferred height. The object
 * needs both components.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


namespace DorriVia { 
    public class SetLayoutWidth : MonoBehaviour
    {

        void Start()
        {
            StartCoroutine(UpdateLayout());
        }

        IEnumerator UpdateLayout()
        {
            yield return new WaitUntil(() => DorriViaApp.root.uiController.cellSize.magnitude > 0f);
            // Only the width changes here; the current sizeDelta height is kept.
            GetComponent<RectTransform>().sizeDelta = new Vector2(DorriViaApp.root.uiController.cellSize.x, GetComponent<RectTransform>().sizeDelta.y);
            GetComponent<LayoutElement>().minHeight = DorriViaApp.root.uiController.cellSize.y;
            GetComponent<LayoutElement>().minWidth = DorriViaApp.root.uiController.cellSize.x;
            GetComponent<LayoutElement>().preferredHeight = DorriViaApp.root.uiController.cellSize.y;
            
        }
    }
}
