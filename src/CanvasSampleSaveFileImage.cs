/*
 * Encodes a 100 by 100 solid red texture to PNG once in Awake and keeps only the bytes. Start
 * hooks the required Button so each click opens a save dialog and writes those bytes to the chosen
 * path.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SFB;

//  This is an example use case of the StandaloneFileBrowser Canvas example.

//  An image is saved to the file system.

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    byte[] _textureBytes = null;
    public string Title = string.Empty;
    public string Directory = string.Empty;
    public string FileName = string.Empty;
    public string Extension = string.Empty;

    void Awake()
    {
        //Small red square by default.
        int sqrSize = 100;
        int sqrHeight = 100;
        var tex = new Texture2D(sqrSize, sqrHeight, TextureFormat.RGB24, false);
        for (int x = 0; x < sqrSize; x++)
        {
            for (int y = 0; y < sqrHeight; y++)
            {
                tex.SetPixel(x, y, Color.red);
            }

        }
        tex.Apply();
        // Only the encoded bytes are kept, which lets the texture be destroyed right after, so
        // every save writes this same PNG.
        _textureBytes = tex.EncodeToPNG();
        Destroy(tex);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    void Start()
    {
        Button saveButton = GetComponent<Button>();
        saveButton.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel(Title, Directory, FileName, Extension);
        // Nothing is written when the dialog returns a null or empty path.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
