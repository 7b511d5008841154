using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;

// This is an example use case of the StandaloneFileBrowser Canvas example.
// A UI Text element is saved to the file system.

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    public string Title = string.Empty;
    public string Directory = string.Empty;
    public string FileName = string.Empty;
    public string Extension = string.Empty;
    private string _data = "Example text created by StandaloneFileBrowser";

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    void Start()
    {
        Button saveButton = GetComponent<Button>();
        // Saving runs on button click, so the empty OnPointerDown has no effect.
        saveButton.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel(Title, Directory, FileName, Extension);
        if (!string.IsNullOrEmpty(path))
        {
            // WriteAllText replaces any existing file, and the text written is always the fixed
            // _data string.
            File.WriteAllText(path, _data);
        }
    }
}
