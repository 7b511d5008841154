/*
 * Drives the AR side of the running app end to end and asserts on what results: cameras, floor
 * height, plane visibility, where the held model sits, and which events fire. Each test starts its
 * own app run and feeds it scripted player commands such as clicks, touches, injected planes,
 * phone poses, light levels and waits. Asserts only hold after a wait has let frames run, so the
 * order of commands matters. The static plane-event fields on ARCoreSetup survive between runs, so
 * the constructor and Dispose clear them and reset the AR device. Helpers tell plane objects apart
 * only by their local height and read their renderer, collider and tint alpha.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorriVia.AR;
using StandIn;
using UnityEngine;
using Xunit;

namespace DorriVia.Tests
{
    public class ARTests : System.IDisposable
    {
        /// <summary>
        /// Resetting on construction as well as on disposal means the first test of a run also
        /// starts clean, not only the tests that follow another test.
        /// </summary>
        public ARTests() => Dispose();

        // A fresh AR device, and no plane listeners left from another test's scene.
        public void Dispose()
        {
            ArDevice.Reset();
            // Both fields are private and static, so reflection is the only way to reach them;
            // setting each to null drops every delegate subscribed by an earlier scene.
            foreach (string name in new[] { "planeCreatedEvent", "planeUpdatedEvent" })
                typeof(ARCoreSetup).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static ARReferences AR => ARReferences.root;

        /// <summary>
        /// Subscribe before the action under test; the returned list stays live and gains each
        /// payload in firing order, so a test can compare whole sequences such as { true, false,
        /// true }.
        /// </summary>
        static List<object> Heard(EventManagerDynamic manager, string evt)
        {
            var heard = new List<object>();
            manager.AddListener(evt, p => heard.Add(p.GetPayloadData<object>()));
            return heard;
        }

        // AR mode with the welcome model over a floor 1.4 m below the phone, the phone looking 45° down.
        static void OnFloor() => AppRun.Do("wait 1", "click ViewModeButton", "plane floor 0 -1.4 0 3", "pose 0 0 0 45 0", "wait 1.5");

        /// <summary>
        /// Planes are matched only by local height, within 1 mm; First throws when no plane sits at
        /// that height, so a test naming a missing plane fails instead of passing.
        /// </summary>
        static GameObject PlaneObject(float y) => Object.FindObjectsOfType<UpdatePreviewPlane>().First(p => Mathf.Abs(p.transform.localPosition.y - y) < 0.001f).gameObject;
        /// <summary>
        /// A plane counts as shown only when both its renderer and a child collider are enabled; a
        /// plane with only one of them on counts as hidden.
        /// </summary>
        static bool Shown(float y) => PlaneObject(y).GetComponent<Renderer>().enabled && PlaneObject(y).GetComponentInChildren<Collider>().enabled;
        static float FloorY => AR.floorPlane.transform.position.y;
        static Vector3 Held => ARModule.currentViewObject.transform.position;
        /// <summary>
        /// The fade tests treat an alpha of 1 as fully shown and an alpha of 0 or less as faded
        /// out.
        /// </summary>
        static float Alpha(float y) => PlaneObject(y).GetComponent<Renderer>().material.GetColor("_TintColor").a;

        [Fact]
        public void ViewModeButtonSwitchesToArAndBack()
        {
            using var app = new AppRun();
            // Both listeners are added before the first click, so the events sent by that click
            // are recorded.
            var switched = Heard(BasicsApp.root.appEventManager, "ViewModeSwitched");
            var popups = Heard(BasicsApp.root.uiEventManager, "TutorialPopup");
            AppRun.Do("wait 1", "click ViewModeButton", "wait 0.5");
            Assert.True(AR.arCamera.enabled && AR.spriteCamera.enabled);
            Assert.False(DorriViaApp.root.view.mainCamera.enabled || BasicsApp.root.cameraController.controllable);
            // Entering AR sends exactly one ViewModeSwitched, with the payload true.
            Assert.Equal(new object[] { true }, switched);
            AppRun.Do("click ViewModeButton", "wait 0.5");
            Assert.False(AR.arCamera.enabled || AR.spriteCamera.enabled);
            Assert.True(DorriViaApp.root.view.mainCamera.enabled && BasicsApp.root.cameraController.controllable);
            // Set up with no model (the AR copy's place): it takes the AR copy once one is there.
            QualityController quality = DorriViaApp.root.qualityController;
            // A null model is passed here; the next assertions check that after one frame the
            // controller has taken the AR camera and the current AR view object as its model.
            quality.SetupQualityController(AR.arCamera, null);
            Player.Frame();
            Assert.Same(AR.arCamera, quality.currentCamera);
            Assert.Same(ARModule.currentViewObject, quality.viewObject);
            AppRun.Do("click ViewModeButton", "wait 0.5");
            // Three switches in all, on, off and on, each reported once, in that order.
            Assert.Equal(new object[] { true, false, true }, switched);
            // Assert.Single with a value checks that exactly one popup equals FLOORSEARCH, so
            // entering AR a second time does not show the floor search hint again.
            Assert.Single(popups, "FLOORSEARCH");
        }

        [Fact]
        public void ArCoreCheckEndsWithoutSupportOrAfterTheInstall()
        {
            // The status is set before the app starts so that the startup check reads it.
            GoogleARCore.Session.apkStatus = GoogleARCore.ApkAvailabilityStatus.UnsupportedDeviceNotCapable;
            using (new AppRun())
            {
                bool? supported = null;
                // The callback stores the result; null means the check has not reported yet, so
                // Assert.False fails unless false was really passed.
                AR.arSetup.StartCoroutine(AR.arSetup.CheckARSupport(s => supported = s));
                AppRun.Do("wait 0.5");
                Assert.False(supported);
            }
            // A second run with ARCore supported but not installed: the check asks for the install
            // and then treats AR as supported.
            GoogleARCore.Session.apkStatus = GoogleARCore.ApkAvailabilityStatus.SupportedNotInstalled;
            using (new AppRun())
            {
                AppRun.Do("wait 0.5");
                Assert.True(AppRun.Logged("ARCore: installation requested"));
                Assert.True(AR.arSetup.arSupport);
            }
        }

        [Fact]
        public void PlaneBelowBecomesFloorAndTheModelIsPlacedPickedDraggedAndTurned()
        {
            using var app = new AppRun();
            var found = Heard(AR.arEventManager, "NewFloorFound");
            OnFloor();
            Assert.Single(found);
            Assert.Equal(-1.4f, FloorY, 3);
            // The floor plane itself stays hidden, with neither its renderer nor its collider on.
            Assert.False(PlaneObject(-1.4f).GetComponent<Renderer>().enabled || PlaneObject(-1.4f).GetComponentInChildren<Collider>().enabled);
            // The 0.6 m cube follows the screen centre to the floor 1.4 m ahead, floating 0.075 m.
            Assert.Equal(-1.4f + 0.3f + 0.075f, Held.y, 2);
            // From height 0, looking 45° down at a floor 1.4 m below, the screen-centre ray meets
            // the floor 1.4 m ahead, since tan 45° is 1.
            Assert.Equal(1.4f, Held.z, 1);
            SpriteRenderer box = AR.selectionBox.GetComponent<SpriteRenderer>();
            Assert.True(box.enabled);
            // The selection sprite is 1.18 times the cube's width: 0.6 × 1.18 = 0.708.
            Assert.Equal(0.6f * 1.18f, box.size.x, 3);
            Assert.Equal(-1.4f, AR.selectionBox.transform.position.y, 1);

            // The first tap drops the model: the selection box hides and gravity turns on.
            AppRun.Do("touch 540,960", "lift", "wait 0.2");
            Assert.False(box.enabled);
            Assert.True(ARModule.currentViewObject.GetComponent<Rigidbody>().useGravity);
            float y = Held.y;
            // The second tap picks the model up again and lifts it 0.075 m above where it came to
            // rest.
            AppRun.Do("touch 540,960", "lift", "wait 0.2");
            Assert.True(box.enabled);
            Assert.Equal(y + 0.075f, Held.y, 3);

            // Dragging down the screen pushes the model further out (z above 1.8) while it keeps
            // its floating height of -1.025.
            AppRun.Do("touch 540,960", "wait 0.2", "move 540,1100", "move 540,1300", "lift");
            Assert.True(Held.z > 1.8f);
            Assert.Equal(-1.025f, Held.y, 2);
            // A 200 px sideways drag near the top of the screen turns the model to a yaw of 260°.
            AppRun.Do("touch 200,300", "wait 0.2", "move 400,300", "lift");
            Assert.Equal(260f, ARModule.currentViewObject.transform.eulerAngles.y, 0);
        }

        [Fact]
        public void OcclusionDropsTheFloorToTheLowestPlaneAndBackUnderTheModel()
        {
            using var app = new AppRun();
            var toggles = Heard(AR.arEventManager, "AdvancedModeToggle");
            var popups = Heard(BasicsApp.root.uiEventManager, "TutorialPopup");
            OnFloor();
            // Adds a table plane at -0.7 and a pit at -1.8; with occlusion on, the floor moves to
            // the lowest plane.
            AppRun.Do("plane table 1.5 -0.7 2 1", "plane pit 0 -1.8 4 2", "click OcclusionButton", "wait 0.2");
            Assert.Equal(-1.8f, FloorY, 3);
            // In occlusion mode the table and the old floor plane are shown, and the new lowest
            // floor is hidden.
            Assert.True(Shown(-0.7f) && Shown(-1.4f));
            Assert.False(Shown(-1.8f));
            AppRun.Do("click OcclusionButton", "wait 0.2");
            // Turning occlusion off brings the floor back to the plane under the model at -1.4 and
            // hides the others again.
            Assert.Equal(-1.4f, FloorY, 3);
            Assert.False(Shown(-0.7f) || Shown(-1.4f));
            AppRun.Do("click OcclusionButton", "wait 0.2");
            // The toggles are reported as on, off and on, but the occlusion scan hint appears only
            // once.
            Assert.Equal(new object[] { true, false, true }, toggles);
            Assert.Single(popups, "OCCLUSIONSCAN");
        }

        [Fact]
        public void PlanesOfALayerFadeInWhenPointedAtAndOutFourSecondsAfterLeaving()
        {
            using var app = new AppRun();
            OnFloor();
            // The side planes at -0.7 and -0.65 and a stool plane at -1; waiting 7.5 s lets all of
            // them fade out.
            AppRun.Do("plane left -1.5 -0.7 2 1", "plane right 1.5 -0.65 2 1", "plane stool 0 -1 3 1", "click OcclusionButton", "wait 7.5");
            Assert.True(Alpha(-0.7f) <= 0f && Alpha(-0.65f) <= 0f && Alpha(-1f) <= 0f);
            // Worked aim: 36.87° is atan(1.5 / 2) and 15.64° is atan(0.7 / 2.5), which points at
            // height -0.7 over the right plane. The left plane lights up too, so -0.7 and -0.65
            // count as one layer.
            AppRun.Do("pose 0 0 0 15.64 36.87", "wait 0.1");
            Assert.Equal(1f, Alpha(-0.7f));
            Assert.Equal(1f, Alpha(-0.65f));
            // 18.43° is atan(1 / 3), which points at the stool 1 m below and 3 m ahead. The side
            // layer is still fully shown 3.8 s after being left.
            AppRun.Do("pose 0 0 0 18.43 0", "wait 3.8");
            Assert.Equal(1f, Alpha(-1f));
            Assert.Equal(1f, Alpha(-0.7f));
            AppRun.Do("wait 0.5");
            // After 4.3 s the side layer has begun to fade, while the stool that is still aimed at
            // stays fully shown.
            Assert.True(Alpha(-0.7f) < 1f && Alpha(-0.65f) < 1f);
            Assert.Equal(1f, Alpha(-1f));
            // Looking away from the stool starts the same four-second hold before it fades.
            AppRun.Do("pose 0 0 0 45 0", "wait 3.8");
            Assert.Equal(1f, Alpha(-1f));
            AppRun.Do("wait 0.5");
            Assert.True(Alpha(-1f) < 1f);
        }

        [Fact]
        public void LowLightWarnsHalfASecondLaterUnlessTheLightComesBackOrAFloorIsFound()
        {
            using var app = new AppRun();
            var warnings = Heard(AR.arEventManager, "LowLightWarning");
            GameObject shown = DorriViaApp.root.view.mainCanvas.transform.Find("LowLightWarning").gameObject;
            // At light level 100 nothing is sent after 0.4 s; the warning appears only once 0.5 s
            // has passed.
            AppRun.Do("light 100", "wait 0.4");
            Assert.Empty(warnings);
            Assert.False(shown.activeSelf);
            AppRun.Do("wait 0.2");
            Assert.True(shown.activeSelf);
            AppRun.Do("light 250", "wait 1", "light 400", "wait 1");
            Assert.Equal(new object[] { true, false }, warnings);
            Assert.False(shown.activeSelf);
            // A flicker below 250 sends no warning, only the (unchanged) all-clear.
            AppRun.Do("light 100", "wait 0.2", "light 400", "wait 1");
            Assert.Equal(new object[] { true, false, false }, warnings);
            // Once a floor has been found, low light sends no more warning events.
            OnFloor();
            AppRun.Do("light 100", "wait 1");
            Assert.Equal(3, warnings.Count);
        }

        [Fact]
        public void ModuleWrapperManagerAndControllerCalls()
        {
            using var app = new AppRun();
            OnFloor();
            // Passing true disables the model's renderer and passing false enables it again.
            ARModule.ChangeObjectVisibility(true);
            Assert.False(ARModule.currentViewObject.GetComponentInChildren<Renderer>().enabled);
            ARModule.ChangeObjectVisibility(false);
            Assert.True(ARModule.currentViewObject.GetComponentInChildren<Renderer>().enabled);

            // With plane checking off, ResetPlanes leaves the floor at 1000 with floorFound false;
            // turning checking back on finds the -1.4 plane again within 0.1 s.
            AR.arManager.DisablePlaneChecking();
            ARModule.ResetPlanes();
            AppRun.Do("wait 0.2");
            Assert.Equal(1000f, FloorY);
            Assert.False(AR.arManager.floorFound);
            AR.arManager.EnablePlaneChecking();
            AppRun.Do("wait 0.1");
            Assert.Equal(-1.4f, FloorY, 3);

            // While plane finding is off, a new plane gets no plane object; turning it back on
            // creates one.
            AR.arWrapper.TogglePlaneFinding(false);
            AppRun.Do("plane later 0 -0.5 2 1");
            Assert.Single(Object.FindObjectsOfType<UpdatePreviewPlane>());
            AR.arWrapper.TogglePlaneFinding(true);
            AppRun.Do("wait 0.1");
            Assert.Equal(2, Object.FindObjectsOfType<UpdatePreviewPlane>().Length);

            // Picked up in edit mode it stays put; PickUpObject makes it follow the camera again.
            AppRun.Do("touch 540,960", "lift", "wait 0.2", "touch 540,960", "lift", "wait 0.2", "pose 0 0 0 45 20", "wait 0.5");
            // After being dropped and picked in edit mode, the model stays at x 0 even though the
            // phone has turned 20°.
            Assert.Equal(0f, Held.x, 2);
            AR.playerController.PickUpObject();
            AppRun.Do("wait 1");
            // After PickUpObject it follows the turned screen centre sideways, past x 0.3.
            Assert.True(Held.x > 0.3f);

            Vector3 sprite = AR.spriteCamera.transform.position;
            AppRun.Do("pose 0 0 2 0 0");
            // Within the same command the sprite camera covers half the distance to the phone's
            // new z: old z + (2 − old z) / 2.
            Assert.Equal(sprite.z + (2f - sprite.z) / 2f, AR.spriteCamera.transform.position.z, 3);
        }

        [Fact]
        public void RingButtonFiresOnLiftAndTheRingTurnsForAnEvenButtonCount()
        {
            using var app = new AppRun();
            // Builds the ring by hand: Ring, then Buttons, then Rotator, then each button, with a
            // material and a child collider tagged GroundControl. The ring stays inactive until
            // its fields are set.
            var ring = new GameObject("Ring");
            ring.SetActive(false);
            var buttons = new GameObject("Buttons");
            buttons.transform.SetParent(ring.transform, false);
            var rotator = new GameObject("Rotator");
            rotator.transform.SetParent(buttons.transform, false);
            RingButton Button(string name, float x)
            {
                var go = new GameObject(name);
                go.transform.SetParent(rotator.transform, false);
                go.transform.position = new Vector3(x, 0f, 2f);
                go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
                var hit = new GameObject("Hit", typeof(BoxCollider)) { tag = "GroundControl" };
                hit.transform.SetParent(go.transform, false);
                var button = go.AddComponent<RingButton>();
                button.buttonHit = new UnityEngine.Events.UnityEvent();
                return button;
            }
            RingController controller = ring.AddComponent<RingController>();
            controller.buttons = buttons;
            controller.buttonsRotator = rotator;
            controller.dropButton = Button("Drop", 0f);
            controller.panButton = Button("Pan", 3f);
            int hits = 0;
            controller.dropButton.buttonHit.AddListener(() => hits++);
            ring.SetActive(true);
            AppRun.Do("wait 0.1");
            controller.Init();
            AppRun.Do("wait 0.1");
            // With only the drop button visible, the rotator stays at 0°.
            Assert.Equal(0f, rotator.transform.localEulerAngles.y, 3);
            controller.ToggleButtonVisibility(controller.panButton, true);
            AppRun.Do("wait 0.1");
            // Showing the pan button gives two visible buttons, and the ring turns to 14°.
            Assert.Equal(14f, rotator.transform.localEulerAngles.y, 3);

            // The button fires when the finger lifts, not when it touches.
            controller.ToggleActive(true);
            AppRun.Do("touch 540,960", "wait 0.1");
            Assert.Equal(0, hits);
            AppRun.Do("lift", "wait 0.1");
            Assert.Equal(1, hits);
        }

        [Fact]
        public void PlanesNearTheFloorHideAndOnlyOcclusionModeLowersTheFloor()
        {
            using var app = new AppRun();
            OnFloor();
            // A plane 0.3 m below the floor does not move the floor outside occlusion mode.
            AppRun.Do("plane low 3 -1.7 0 1", "wait 0.1");
            Assert.Equal(-1.4f, FloorY, 3);
            // Phone 10 cm over the floor, looking level: the held model is kept above the floor.
            AppRun.Do("pose 0 -1.3 0 0 0", "wait 1.5");
            // With the phone held low and level, the held model still keeps its height of -1.025
            // above the floor.
            Assert.Equal(-1.4f + 0.3f + 0.075f, Held.y, 2);
            // In occlusion mode the floor drops to the -1.7 plane; the new plane at -1.5 stays
            // hidden while the plane at -1.4 is shown.
            AppRun.Do("click OcclusionButton", "plane near 0 -1.5 3 1", "wait 0.1");
            Assert.Equal(-1.7f, FloorY, 3);
            Assert.False(Shown(-1.5f));
            Assert.True(Shown(-1.4f));
            // A still lower plane, at -2, lowers the floor again.
            AppRun.Do("plane lower 3 -2 3 1", "wait 0.1");
            Assert.Equal(-2f, FloorY, 3);
        }
    }
}
