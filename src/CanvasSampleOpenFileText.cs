using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;

// This is an example use case of the StandaloneFileBrowser Canvas example.
// An UI Text element is changed by a file open dialog box.

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
    public bool Multiselect = false;
    public Text output;
    public string Title = string.Empty; //  Dialogue box title
    public string FileName = string.Empty; // Filename
    public string Directory = string.Empty; // open directory
    public string Extension = string.Empty; // File types

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    void Start()
    {
        Button openButton = GetComponent<Button>();
        openButton.onClick.AddListener(OnClick);
    }

    void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel(Title, Directory, Extension, Multiselect);
        // Only the first path is read, even when Multiselect allows several.
        if (paths.Length > 0)
        {
            // Turning the local path into a file URI lets WWW load it, and AbsoluteUri escapes
            // characters such as spaces.
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        var loader = new WWW(url);
        // Yielding the loader waits for the load to finish before its text is read.
        yield return loader;
        output.text = loader.text;
    }
}
