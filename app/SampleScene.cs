// The samples scene built in code: the StandaloneFileBrowser canvas samples and the cakeslice outline samples, wired as their fields ask.
using System;
using System.Linq;
using cakeslice;
using DorriVia.Helper;
using UnityEngine;
using UnityEngine.UI;

namespace DorriVia.Start
{
    public static class SampleScene
    {
        public static GameObject Build()
        {
            // File browser canvas: open text into the Text, save text, save image
            var canvas = MainScene.Obj("Canvas", null, typeof(Canvas));
            var open = MainScene.Obj("OpenButton", canvas.transform, typeof(Image), typeof(Button), typeof(CanvasSampleOpenFileText)).GetComponent<CanvasSampleOpenFileText>();
            open.Title = "Open text";
            open.Extension = "txt";
            var saveText = MainScene.Obj("SaveTextButton", canvas.transform, typeof(Image), typeof(Button), typeof(CanvasSampleSaveFileText)).GetComponent<CanvasSampleSaveFileText>();
            saveText.Title = "Save text";
            saveText.FileName = "sample";
            saveText.Extension = "txt";
            var saveImage = MainScene.Obj("SaveImageButton", canvas.transform, typeof(Image), typeof(Button), typeof(CanvasSampleSaveFileImage)).GetComponent<CanvasSampleSaveFileImage>();
            saveImage.Title = "Save image";
            saveImage.FileName = "sample";
            saveImage.Extension = "png";
            open.output = MainScene.Obj("Text", canvas.transform, typeof(Text)).GetComponent<Text>();

            // Outline samples: the camera's effect, an outlined cube, a cube turning the other way
            var camera = MainScene.Obj("Camera", null, typeof(Camera), typeof(OutlineEffect), typeof(OutlineAnimation));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -5f);
            var outlined = MainScene.Obj("OutlineCube", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(Outline), typeof(cakeslice.Toggle), typeof(MaterialSwitcher), typeof(Rotate));
            outlined.GetComponent<MeshRenderer>().material = NewMaterial("Cube");
            outlined.GetComponent<MaterialSwitcher>().target = NewMaterial("Target");
            var turning = MainScene.Obj("RotateCube", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(RotateObject));
            turning.GetComponent<MeshRenderer>().material = NewMaterial("Cube");
            turning.transform.position = new Vector3(2f, 0f, 0f);

            foreach (GameObject root in new[] { canvas, camera, outlined, turning }) root.SetActive(true);
            return canvas;
        }

        static Material NewMaterial(string name) => new Material(Shader.Find("Standard")) { name = name };
    }
}
