/*
 * Checks how models are loaded, sized and shown, by driving the running app through the AppRun and
 * Player harness and by calling the model utilities directly. Fake models come from Model(), which
 * builds the same shape OBJLoader leaves: a root with one mesh child whose bounds are exactly the
 * given box. Coroutine-based APIs go through Run, which starts them on the app root and blocks
 * until they finish or the wait times out. Tests that need exhibits or files start a PortalRun
 * first and hand its Url to AppRun. Vector and float checks allow a 1e-3 difference.
 */
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using DorriVia.AR;
using DorriVia.OBJ;
using DorriVia.Utils;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace DorriVia.Tests
{
    // Issue 5: OBJ loading, the 3D view, the info panel and the model utilities.
    public class ModelTests
    {
        /// <summary>
        /// A component no scene object carries, used to reach the not-found branch of the scene
        /// lookup.
        /// </summary>
        class Absent : MonoBehaviour { }
        /// <summary>
        /// Desired is the transform the view camera eases toward, so its local z is the zoom. Room
        /// is the first showroom item cloned into the guest list.
        /// </summary>
        const string Desired = "View3D/CameraHandle/DesiredCameraPosition", Room = "MainCanvas/RoomMenu/GuestRoomContainer/ShowroomItem(Clone)";

        static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
        /// <summary>
        /// Compares by the length of the difference, so rounding from unit scaling and euler
        /// conversion still passes; the message shows both vectors.
        /// </summary>
        static void Is(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
        static void Is(float expected, float actual) => Assert.True(Math.Abs(expected - actual) < 1e-3f, expected + " != " + actual);
        static Transform At(string path) => Player.Find(path).transform;
        static float Zoom() => At(Desired).localPosition.z;
        /// <summary>
        /// Single throws if no view object, or more than one, sits on the layer, so this also
        /// checks that exactly one copy exists per layer.
        /// </summary>
        static ViewObject OnLayer(string layer) => Object.FindObjectsOfType<ViewObject>().Single(v => v.gameObject.layer == LayerMask.NameToLayer(layer));

        // A mesh box between min and max (model units), as OBJLoader leaves a model: a root with a child renderer.
        static GameObject Model(Vector3 min, Vector3 max)
        {
            var part = new GameObject("Part", typeof(MeshFilter), typeof(MeshRenderer));
            part.transform.SetParent(new GameObject("Model").transform, false);
            // Two vertices are enough to give the mesh bounds of exactly min..max, which is all
            // the sizing code reads.
            var mesh = new Mesh { vertices = new[] { min, max } };
            // A degenerate triangle gives the mesh index data without adding any area.
            mesh.triangles = new[] { 0, 1, 0 };
            part.GetComponent<MeshFilter>().sharedMesh = mesh;
            part.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            // Returns the root, not the part, since SetupGameObject expects the loader's
            // root-and-child layout.
            return part.transform.parent.gameObject;
        }

        static void Run(IEnumerator routine)
        {
            // Set only after the wrapped routine has run to its end, so WaitFor cannot return
            // early.
            bool done = false;
            BasicsApp.root.StartCoroutine(Then(routine, () => done = true));
            Assert.True(Player.WaitFor(() => done));
        }
        /// <summary>
        /// In a Unity coroutine, yield return of an IEnumerator runs the inner routine to
        /// completion before after() is called.
        /// </summary>
        static IEnumerator Then(IEnumerator routine, Action after) { yield return routine; after(); }

        [Fact]
        public void OpeningAnExhibitBuildsTheModelAndShowsItInTheViewsAndTheInfoPanel()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            Assert.True(Player.WaitFor(() => Player.Find(Room) != null));
            AppRun.Do("wait 0.1", "click " + Room);
            // The Nordhaus showroom has two exhibits, so two items are expected.
            Assert.True(Player.WaitFor(() => Object.FindObjectsOfType<ExhibitItemController>().Length == 2));
            Player.Frame();   // the items' Start adds their click listeners
            ExhibitItemController[] items = Object.FindObjectsOfType<ExhibitItemController>();
            var loading = new List<bool>();
            // Records each Loading payload in order, so the list shows the loading state switching
            // on and then off.
            BasicsApp.root.appEventManager.AddListener("Loading", p => loading.Add(p.GetPayloadData<bool>()));

            AppRun.Do("click MainCanvas/RoomMenu/ExhibitContainer/ExhibitItem(Clone)");
            // true is raised during the click itself, before any download has finished.
            Assert.Equal(new[] { true }, loading);
            Assert.True(Player.WaitFor(() => items[0].viewObject != null));
            Assert.Equal(new[] { true, false }, loading);

            ViewObject model = items[0].viewObject;   // the portal's box of 50 cm, its JSON saying "cm"
            // 50 cm is 0.5 m, and the model stands on y 0, so its centre is at half the height:
            // 0.25.
            Is(V(0, 0.25f, 0), model.transform.position);
            Is(Vector3.one * 0.01f, model.transform.localScale);
            // The collider is sized in model units (50), and the 0.01 scale turns that into 0.5 m.
            Is(V(50, 50, 50), model.GetComponent<BoxCollider>().size);
            Assert.False(model.GetComponent<Rigidbody>().useGravity);
            // The source model stays hidden; only its copies in the views render.
            Assert.False(model.GetComponentInChildren<Renderer>().enabled);

            ViewObject view = OnLayer("3dView");
            Assert.True(view.GetComponentInChildren<Renderer>().enabled);
            Assert.False(view.GetComponent<Collider>().enabled);
            // Matches the distance the orbit test sees for the 0.6 m welcome cube, -1.2: twice the
            // size, here -2 × 0.5 = -1.
            Is(V(0, 0, -1f), At(Desired).localPosition);
            // The AR copy stays hidden until a floor has been found.
            Assert.False(ARModule.currentViewObject.GetComponentInChildren<Renderer>().enabled);
            Assert.NotNull(OnLayer("3DPreview"));

            View v = DorriViaApp.root.view;
            Assert.Equal(new[] { "Sofa Alster", "1299 EUR", "Nordhaus Moebel", "Dreisitzer in Stoff." }, new[] { v.exhibitName.text, v.priceTag.text, v.objectInfo.text, v.objectDescription.text });
            Assert.True(Player.WaitFor(() => v.currentLogo.sprite != null));
            Assert.Null(v.previewImage.sprite);
            // Shadow distance is the camera-to-model distance plus twice the 0.5 m size, i.e.
            // distance + 1.
            Is(Vector3.Distance(v.mainCamera.transform.position, model.transform.position) + 2 * 0.5f, QualitySettings.shadowDistance);

            AppRun.Do("click MainCanvas/RoomMenu/ExhibitContainer/ExhibitItem(Clone)");
            // A second click on the loaded item reuses its view object rather than loading again.
            Assert.Same(model, items[0].viewObject);
            // With its .obj entry removed, the second exhibit has nothing to load: no new Loading
            // event, no view object, and the panel keeps the first exhibit.
            items[1].exhibit.ExhibitFiles.RemoveAll(f => f.FileExtension == ".obj");
            items[1].GetComponentInChildren<Button>().onClick.Invoke();
            Player.Wait(1);
            Assert.Equal(2, loading.Count);
            Assert.Null(items[1].viewObject);
            Assert.Equal("Sofa Alster", v.exhibitName.text);

            // Placed once a floor is found; the welcome model's earlier wait for the floor was dropped.
            AppRun.Do("click ViewModeButton", "plane floor 0 -1.4 0 3", "pose 0 0 0 45 0", "wait 1.5");
            Assert.True(ARModule.currentViewObject.GetComponentInChildren<Renderer>().enabled);
            // The selection box is 1.18 times the model's 0.5 m width: 0.59.
            Is(0.5f * 1.18f, ARReferences.root.selectionBox.GetComponent<SpriteRenderer>().size.x);
            Assert.False(AppRun.Logged("Picked Object not valid!") || AppRun.Logged("NullReferenceException"));
        }

        [Fact]
        public void TheViewCameraOrbitsWithinTheClampAndZoomsWithinTheLimits()
        {
            using var app = new AppRun();   // the welcome cube of 0.6 in the 3D view: zoom limits -6..0
            // The welcome cube is 0.6, so the zoom settles at -2 × 0.6 = -1.2.
            Assert.True(Player.WaitFor(() => Math.Abs(Zoom() + 1.2f) < 1e-3f));
            Transform handle = At("View3D/CameraHandle");
            // A 100 px horizontal drag on a 1080-wide screen turns the yaw by 100 / 1080 × 720 ≈
            // 66.7 degrees; the pitch starts at 10.
            AppRun.Do("touch 540,960", "move 640,960");
            Is(V(10f, 100f / 1080f * 720f, 0), handle.eulerAngles);
            // A drag far upward stops pitch at the 85 degree clamp.
            AppRun.Do("move 640,-3000");
            Is(85f, handle.eulerAngles.x);
            AppRun.Do("move 640,5000");
            // The lower clamp is -85, read back as 275 because euler angles are reported in
            // 0..360.
            Is(275f, handle.eulerAngles.x);
            // Fingers spreading from 200 px to 400 px apart halve the distance: -1.2 × 200 / 400 =
            // -0.6.
            AppRun.Do("lift", "wait 0.1", "touch 440,960 640,960", "move 340,960 740,960");
            Is(-0.6f, Zoom());
            // Fingers almost closing would push the distance far past the limit, so it clamps at
            // -6.
            AppRun.Do("move 535,960 545,960");
            Is(-6f, Zoom());
            AppRun.Do("lift", "wait 0.1", "scroll 1");
            // One scroll step moves the zoom one unit toward zero: -6 becomes -5.
            Is(-5f, Zoom());
            AppRun.Do("scroll -1", "scroll -1");
            // Two steps back would reach -7, which clamps to -6.
            Is(-6f, Zoom());
            // By now the camera has caught up with its desired position.
            Is(At(Desired).position, At("View3D/MainCamera").position);
        }

        [Fact]
        public void ModelInfoGoesThroughJsonAndBytes()
        {
            // Single-quoted JSON is accepted; Size is in centimetres.
            var info = new ModelInfo(Encoding.UTF8.GetBytes("{'Size':{'x':100,'y':200,'z':50},'Rotation':{'x':0,'y':90,'z':0},'Scale':'cm','Center':{'x':1,'y':2,'z':3}}"));
            // unitySize is Size × 0.01 for "cm": (100, 200, 50) becomes (1, 2, 0.5).
            Is(V(1, 2, 0.5f), info.unitySize);
            Assert.Contains("\"Scale\":\"cm\"", info.GetJSON());
            // Round trip through the JSON bytes keeps both Scale and Size.
            var again = new ModelInfo(info.GetJSONBytes());
            Assert.Equal("cm", again.Scale);
            Is(info.Size, again.Size);

            ModelInfo partial = new ModelInfo().GetModelInfoFromJSON("{'Scale':'m','Rotation':{'x':0,'y':0,'z':0}}");
            // Fields missing from the JSON stay null in the raw data, which is how callers tell
            // that size and centre must come from the bounds.
            Assert.True(partial.modelInfoRaw.Size == null && partial.modelInfoRaw.Center == null);
            var noScale = new ModelInfo(Encoding.UTF8.GetBytes("{'Size':{'x':100,'y':200,'z':50}}"));
            // Without a Scale the property stays null, while Size is kept as given.
            Assert.Null(noScale.Scale);
            Is(V(100, 200, 50), noScale.Size);

            // GetModelInfoBytes is BinaryFormatter output, so it deserializes back into a full
            // ModelInfo.
            var copy = (ModelInfo)new BinaryFormatter().Deserialize(new MemoryStream(info.GetModelInfoBytes()));
            Assert.Equal("cm", copy.Scale);
            Is(info.unitySize, copy.unitySize);
            // Metres give 1, centimetres 0.01, millimetres 0.001; an unknown unit gives -1.
            Assert.Equal(new[] { 1f, 0.01f, 0.001f, -1f }, new[] { "m", "cm", "mm", "km" }.Select(ModelInfo.GetScaleFromUnit));
        }

        [Fact]
        public void PivotAndSizeComeFromTheBoundsUnlessTheJsonGivesThem()
        {
            using var app = new AppRun();
            // No JSON, so the units are taken as millimetres: 2000 × 500 × 1000 becomes 2 × 0.5 ×
            // 1 m.
            ViewObject vo = ObjUtility.SetupGameObject(Model(V(-1000, 0, -500), V(1000, 500, 500)));
            Is(V(2, 0.5f, 1), vo.modelInfo.unitySize);   // millimetres
            // The root sits with the model's bottom on y 0, so its centre is at half of 0.5 m.
            Is(V(0, 0.25f, 0), vo.transform.position);
            // The child moves down by the bounds centre (250) so the root's pivot lands on the
            // middle of the box.
            Is(V(0, -250, 0), vo.transform.GetChild(0).localPosition);

            ModelInfo json = new ModelInfo().GetModelInfoFromJSON("{'Scale':'cm','Rotation':{'x':0,'y':0,'z':0}}");
            vo = ObjUtility.SetupGameObject(Model(V(-100, 0, -50), V(100, 100, 50)), json);
            // The JSON gives no Size, so size and centre come from the bounds: 200 × 100 × 100
            // with its centre at y 50.
            Is(V(200, 100, 100), vo.modelInfo.Size);
            Is(V(0, 50, 0), vo.modelInfo.Center);
            // 100 cm tall is 1 m, so the centre sits at 0.5.
            Is(V(0, 0.5f, 0), vo.transform.position);

            json = new ModelInfo().GetModelInfoFromJSON("{'Size':{'x':400,'y':200,'z':100}}");   // no Scale: millimetres
            vo = ObjUtility.SetupGameObject(Model(V(-100, 0, -50), V(100, 100, 50)), json);
            Assert.Equal("mm", vo.modelInfo.Scale);
            // The JSON Size (400, 200, 100) wins over the bounds, and with mm it becomes 0.4 × 0.2
            // × 0.1 m.
            Is(V(0.4f, 0.2f, 0.1f), vo.modelInfo.unitySize);
        }

        [Fact]
        public void CheckSizeSwitchesToCentimetresThenMetres()
        {
            using var app = new AppRun();
            // A 100-unit box passes the size check as centimetres, i.e. 1 m.
            Assert.Equal("cm", ObjUtility.SetupGameObject(Model(Vector3.zero, Vector3.one * 100), sizeCheck: true).modelInfo.Scale);
            ViewObject tiny = ObjUtility.SetupGameObject(Model(Vector3.zero, Vector3.one * 10), sizeCheck: true);
            // A 10-unit box does not stay in centimetres (it would be 0.1 m) and ends in metres,
            // so its local scale is one.
            Assert.Equal("m", tiny.modelInfo.Scale);
            Is(Vector3.one, tiny.transform.localScale);
        }

        [Fact]
        public void DownloadedFilesAreSortedIntoAPackage()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            var package = new ObjPackage();
            // Each file is fetched and then filed into the package by the name passed in.
            // "BOX.OBJ" downloads the lower-case URL but is filed under the upper-case name.
            foreach (string name in new[] { "box.obj", "box.mtl", "box.json", "box.png", "BOX.OBJ" })
                Run(OBJ.FileUtility.GetWWWFromPath(portal.Url + "/files/models/box/" + name.ToLowerInvariant(), www => OBJ.FileUtility.LoadFileToPackage(www, name, ref package)));
            Assert.StartsWith("# Box", Encoding.UTF8.GetString(package.objBytes));
            Assert.StartsWith("# Material", Encoding.UTF8.GetString(package.mtlBytes));
            Assert.Equal("cm", package.modelInfo.Scale);
            // The upper-case .OBJ is filed as a texture, not as the model, so the extension match
            // is case-sensitive; ordinal ordering puts "B" before "b".
            Assert.Equal(new[] { "BOX.OBJ", "box.png" }, package.textures.Keys.OrderBy(k => k, StringComparer.Ordinal));

            string file = Path.Combine(app.Data, "bare.obj");
            File.WriteAllText(file, "v 0 0 0");
            WWW read = null;
            // A plain file path with no scheme is also read.
            Run(OBJ.FileUtility.GetWWWFromPath(file, www => read = www));
            Assert.Equal("v 0 0 0", read.text);

            ViewObject withoutMtl = null;   // an empty MTL path: the model loads with the loader's default material
            // The empty dictionary passes no texture mappings.
            Run(OBJ.FileUtility.LoadOBJFromURL(portal.Url + "/files/models/box/box.obj", "", new Dictionary<string, string>(), "", v => withoutMtl = v));
            Assert.NotNull(withoutMtl);
        }

        [Fact]
        public void RotatingAViewObjectRecordsItAndAnotherAppliesTheUpdate()
        {
            using var app = new AppRun();
            // 1000 mm box, i.e. 1 m; the target below is 100 mm, i.e. 0.1 m.
            ViewObject source = ObjUtility.SetupGameObject(Model(V(-500, 0, -500), V(500, 1000, 500)));
            ViewObject target = ObjUtility.SetupGameObject(Model(V(-50, 0, -50), V(50, 100, 50)));
            ViewObject updated = null;
            BasicsApp.root.appEventManager.AddListener("ModelUpdated", p => updated = p.GetPayloadData<ViewObject>());

            // Rotating turns the object, stores the angles in its model info, and raises
            // ModelUpdated with the object itself as payload.
            source.RotateViewObject(V(0, 90, 0));
            Is(90f, source.transform.eulerAngles.y);
            Is(V(0, 90, 0), source.modelInfo.Rotation);
            Assert.Same(source, updated);

            target.OnModelUpdated(new EventPayload(updated));
            Is(90f, target.transform.eulerAngles.y);
            // The target takes the source's position (half of 1 m) rather than its own 0.05.
            Is(V(0, 0.5f, 0), target.transform.position);
            Is(V(0.1f, 0.1f, 0.1f).magnitude, target.scaleFactor);   // its box's diagonal, not its distance from the origin
        }

        [Fact]
        public void UtilitiesCaptureFindDestroyAndFrame()
        {
            using var app = new AppRun();
            byte[] png = null;
            Run(AppUtility.TakeScreenshot4By3(bytes => png = bytes));
            // In a PNG the IHDR width and height are big-endian ints at byte offsets 16 and 20, so
            // this reads the image size: 400 × 300.
            Assert.Equal(new[] { 400, 300 }, new[] { BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)) });

            Assert.Same(DorriViaApp.root.view, AppUtility.GetComponentFromSceneObject<View>());
            Assert.Null(AppUtility.GetComponentFromSceneObject<Absent>());
            // With the flag set, a missing component throws instead of returning null.
            Assert.Throws<Exception>(() => AppUtility.GetComponentFromSceneObject<Absent>(true));

            GameObject model = Model(Vector3.zero, Vector3.one);
            Renderer renderer = model.GetComponentInChildren<Renderer>();
            Texture2D texture = new Texture2D(2, 2), logo = new Texture2D(2, 2);
            renderer.sharedMaterial.mainTexture = texture;
            new GameObject("Logo", typeof(Image)).transform.SetParent(model.transform);
            model.GetComponentInChildren<Image>().sprite = Sprite.Create(logo, new Rect(0, 0, 2, 2), Vector2.zero);
            // Reading .material creates a per-renderer instance, which must also be destroyed.
            Material material = renderer.material;
            AppUtility.DestroyObjectWithTextures(model);
            // Unity destroys objects at the end of the frame; only after that do the references
            // compare equal to null.
            Player.Frame();
            Assert.True(model == null && material == null && texture == null && logo == null);

            var info = new ModelInfo { Size = V(1, 3, 2) };
            info.Scale = "m";
            GameObject handle = Player.Find("PreviewCameraHandle"), target = Player.Find("PreviewCameraHandle/PreviewTarget"), spot = new GameObject("Spot");
            // A null target: the handle goes to half the 3 m height, and the camera sits 1.5 up
            // and 6 back.
            CameraUtility.LookAtObject(handle, null, info);
            Is(V(0, 1.5f, 0), handle.transform.position);
            Is(V(0, 1.5f, -6), At("PreviewCameraHandle/PreviewCamera").localPosition);

            spot.transform.position = V(4, 0, 0);
            // Spot at x 4, with an explicit euler of (10, 0, 0): the handle follows the spot,
            // lifted to 1.5, and the preview target ends at (0, 0.75, -2).
            CameraUtility.LookAtObject(handle, target, spot, info, V(0, 0, 1), V(10, 0, 0), true, 1f);
            Is(V(4, 1.5f, 0), handle.transform.position);
            Is(V(10, 0, 0), handle.transform.eulerAngles);
            Is(V(0, 0.75f, -2f), target.transform.localPosition);
        }

        [Fact]
        public void UtilitiesSaveFilesAndLoadImagesFromUrls()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            string images = portal.Url + "/files/images/", path = null;
            // Saves into the "downloads" folder under the app's data folder; the callback gets the
            // saved path, joined with a forward slash.
            Run(Utils.FileUtility.SaveFileFromURL(images + "logo.png", "downloads", (www, p) => path = p));
            Assert.Equal(Path.Combine(app.Data, "downloads") + "/logo.png", path);
            // 137 (0x89) is the first byte of the PNG signature.
            Assert.Equal(137, File.ReadAllBytes(path)[0]);   // a PNG
            Run(Utils.FileUtility.SaveFileFromURL(images + "none.png", "downloads", (www, p) => path = p));
            // A missing file gives an empty path instead of a file.
            Assert.Equal(string.Empty, path);
            string unnamed = Path.Combine(app.Data, ".png"), saved = null;   // a URL without a file name, dates with slashes
            File.Copy(Path.Combine(app.Data, "downloads", "logo.png"), unnamed);
            CultureInfo culture = CultureInfo.CurrentCulture;
            // en-US date formatting puts slashes into the generated name; the finally block puts
            // the old culture back so later tests are unaffected.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try { Run(Utils.FileUtility.SaveFileFromURL("file://" + unnamed, "downloads", (www, p) => saved = p)); }
            finally { CultureInfo.CurrentCulture = culture; }
            Assert.Equal(137, File.ReadAllBytes(saved)[0]);

            Texture2D image = null;
            Run(Utils.FileUtility.LoadImageFromWWW(images + "logo.png", t => image = t));
            Assert.True(image.width > 0 && image.height > 0);
            Run(Utils.FileUtility.LoadImageFromWWW(images + "none.png", t => image = t));
            // A failed image load hands back null, overwriting the earlier texture.
            Assert.Null(image);
        }
    }
}
