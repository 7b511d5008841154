/*
 * Checks what the app sends through the Android side: the sign-in kept in the phone's account
 * store, restored on the next start and removed at logout; a voucher sign-in; screenshot sharing;
 * model files opened from other apps; and the login form lifting over the keyboard. Several tests
 * start the app again over one data folder to see what survives a restart. Asynchronous work is
 * awaited with Until, which fails the test when Player.WaitFor gives up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorriVia.AR;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WelriRex;
using WelriRex.LocalAccounts;
using WelriRex.Models;
using Xunit;

namespace DorriVia.Tests
{
    /// <summary>The issue-7 jobs: what goes through the Android bridge (accounts, share, link start, keyboard).</summary>
    public class AndroidTests
    {
        static View V => DorriViaApp.root.view;
        static SessionController Session => DorriViaApp.root.sessionController;

        static void Until(Func<bool> condition) => Assert.True(Player.WaitFor(condition), "timed out");

        /// <summary>
        /// The listener is added at once; the returned closure reads the current count each time it
        /// is called, so it can be polled inside Until.
        /// </summary>
        static Func<int> Count(string evt)
        {
            int n = 0;
            BasicsApp.root.appEventManager.AddListener(evt, _ => n++);
            return () => n;
        }

        // The signing kept in the phone's account of the app's type, read as the app reads it.
        static Signing Stored() => new LocalUserAccount("de.teltedex", "").GetLocalAccountSigning();

        /// <summary>
        /// Only direct children of the container are taken, inactive ones included, and each is
        /// read by the text of its Name label.
        /// </summary>
        static string[] Rooms(GameObject container) =>
            container.GetComponentsInChildren<Transform>(true).Where(t => t.parent == container.transform).Select(t => t.Find("Name").GetComponent<TMP_Text>().text).ToArray();

        [Fact]
        public void SignInIsKeptInTheAccountRestoredOnTheNextStartAndGoneAfterLogout()
        {
            using var portal = new PortalRun();
            // A single data folder is shared by all three starts below.
            string data = AppRun.NewDataFolder();
            using (new AppRun(portal.Url, data))
            {
                AppRun.Do("type LoginEmail anna@example.com", "type LoginPassword anna-secret", "click LoginButton");
                // The signing is stored asynchronously, so the test polls until it appears.
                Until(() => Stored() != null);
                Signing s = Stored();
                Assert.Equal((1L, "anna@example.com"), (s.UserId, s.UserName));
                Assert.NotEmpty(s.BearerToken);
                Assert.NotEmpty(s.RefreshToken);
            }
            using (new AppRun(portal.Url, data))
            {
                var logins = Count("UserLogin");
                // On the second start the user is signed in from the stored account alone, once,
                // and their rooms load.
                Until(() => logins() == 1 && Rooms(V.userRoomContainer).SequenceEqual(new[] { "Holzkontor Entwuerfe" }));
                Assert.Equal("anna@example.com", V.accountEmail.text);
                AppRun.Do("click LogoutButton");
                Until(() => Stored() == null);
            }
            using (new AppRun(portal.Url, data))
            {
                var logins = Count("UserLogin");
                var guestRooms = Count("GuestShowroomsLoaded");
                // On the third start the guest showrooms load; the extra 0.5 s makes sure no late
                // login follows.
                Until(() => guestRooms() == 1);
                Player.Wait(0.5f);
                Assert.Equal(0, logins());
                Assert.Null(Session.User);
                Assert.False(V.userRoomParent.activeSelf);
                // An account made again holds no signing until one is stored.
                Assert.True(new LocalUserAccount("de.teltedex", "").CreateLocalAccount("anna@example.com"));
                Assert.Null(Stored());
            }
        }

        [Fact]
        public void AVoucherUserIsKeptForTheNextStartWithoutRefreshToken()
        {
            using var portal = new PortalRun();
            string data = AppRun.NewDataFolder();
            using (new AppRun(portal.Url, data))
            {
                // A sign-in with an empty first argument and a transfer token; the stored signing
                // then holds user id 1 and an empty refresh token.
                DorriViaApp.root.webController.InitSession(string.Empty, "transfer-anna");
                Until(() => Stored() != null);
                Signing s = Stored();
                Assert.Equal((1L, ""), (s.UserId, s.RefreshToken));
            }
            using (new AppRun(portal.Url, data))
                Until(() => Session.User?.PrimaryEmail == "anna@example.com" && V.accountEmail.text == "anna@example.com");
        }

        [Fact]
        public void ShareHidesTheCanvasesForTheScreenshotThenOffersItToTheChooser()
        {
            using var app = new AppRun();
            AppRun.Do("wait 0.5", "click ShareButton");
            // Both canvases are off while the screenshot is taken; afterwards only the main canvas
            // comes back.
            Assert.False(V.mainCanvas.enabled || V.brararioAPPCanvas.enabled);
            Until(() => AppRun.Logged("startActivity"));
            Assert.True(V.mainCanvas.enabled);
            Assert.False(V.brararioAPPCanvas.enabled);
            string shot = Path.Combine(app.Data, "screenshot.png");
            Assert.True(AppRun.Logged("startActivity: chooser \"Screenshot teilen\" for action android.intent.action.SEND type image/png uri file://" + shot));
            byte[] png = File.ReadAllBytes(shot);
            // A PNG keeps its width and height as big-endian integers at bytes 16 and 20; the low
            // two bytes of each give 1080 × 1920.
            Assert.Equal((1080, 1920), (png[18] << 8 | png[19], png[22] << 8 | png[23]));
        }

        [Fact]
        public void SharedModelFilesAreImportedShownIn3DAndInArAndBackLeavesTheApp()
        {
            using var app = new AppRun();
            var finished = Count("URLStartFinished");
            List<string> imported = null;
            int imports = 0;
            BasicsApp.root.appEventManager.AddListener("URLStart", p => { imported = p.GetPayloadData<List<string>>(); imports++; });
            // A pause and resume with no intent finishes the link start once and imports nothing.
            AppRun.Do("pause", "resume");
            Assert.Equal(1, finished());
            Assert.Null(imported);

            string box = Path.Combine(Path.GetDirectoryName(typeof(Portal.PortalServer).Assembly.Location), "data/files/models/box/box");
            string[] types = { ".obj", ".mtl", ".json", ".png" };
            // After the four files are opened, they are copied byte for byte into AldeTraImport in
            // the data folder, and the app switches to AR.
            AppRun.Do("intent " + string.Join(" ", types.Select(t => box + t)), "wait 2");
            Assert.Equal(types.Select(t => Path.Combine(app.Data, "AldeTraImport/box" + t)), imported);
            Assert.All(types, t => Assert.Equal(File.ReadAllBytes(box + t), File.ReadAllBytes(Path.Combine(app.Data, "AldeTraImport/box" + t))));
            Assert.True(ARReferences.root.arCamera.enabled);
            Assert.False(V.mainCamera.enabled);
            Assert.False(V.mainCanvas.enabled);
            Assert.True(V.brararioAPPCanvas.enabled);
            // The 0.5 m box in the 3D view, and its AR copy set on the floor once one is found.
            Renderer view3d = UnityEngine.Object.FindObjectsOfType<Renderer>().Single(r => r.enabled && r.gameObject.layer == LayerMask.NameToLayer("3dView"));
            Assert.Equal(0.5f, view3d.bounds.size.y, 3);
            AppRun.Do("plane floor 0 -1.4 0 3", "pose 0 0 0 45 0", "wait 1.5");
            Renderer ar = ARModule.currentViewObject.GetComponentInChildren<Renderer>();
            Assert.True(ar.enabled);
            Assert.Equal(0.5f, ar.bounds.size.y, 3);
            // The bottom of the AR copy lies between the floor and 0.1 m above it.
            Assert.InRange(ar.bounds.min.y, -1.4f, -1.3f);

            AppRun.Do("click AppBackButton");
            // The back button moves the app's task to the background instead of quitting.
            Assert.True(AppRun.Logged("moveTaskToBack(True)"));
            // Back in the app later: the shared files were handled once, so they are not imported again.
            AppRun.Do("resume");
            // Resuming finishes a second link start, but the import count stays at 1.
            Assert.Equal((1, 2), (imports, finished()));

            // A shared file is stored under its own name, also with an umlaut.
            string chair = Path.Combine(AppRun.NewDataFolder(), "Stuhl_grün.obj");
            File.Copy(box + ".obj", chair);
            var shown = ARModule.currentViewObject;
            AppRun.Do("intent " + chair, "wait 1");
            Assert.Equal(new[] { Path.Combine(app.Data, "AldeTraImport/Stuhl_grün.obj") }, imported);
            // Opening the new file replaces the shown AR object.
            Assert.NotSame(shown, ARModule.currentViewObject);
        }

        [Fact]
        public void KeyboardOverAFocusedLoginFieldLiftsTheFormUntilItCloses()
        {
            using var app = new AppRun();
            var form = V.loginEmail.transform.parent.GetComponent<VerticalLayoutGroup>();
            // 100 px tall fields; the keyboard covers the lowest 800 px.
            V.loginEmail.transform.position = new Vector3(540, 1000, 0);
            V.loginPassword.transform.position = new Vector3(540, 500, 0);
            // The email field at y 1000 sits above the 800 px keyboard, so the form is not moved.
            AppRun.Do("focus LoginEmail", "keyboard 800", "wait 0.2");
            Assert.Equal(0, form.padding.top);
            AppRun.Do("touch 540,1800", "lift", "keyboard 0", "focus LoginPassword", "wait 0.2");
            Assert.Equal(0, form.padding.top);
            AppRun.Do("keyboard 800", "wait 0.2");
            // The password field at y 500 is under the keyboard, and the form is lifted 400 px,
            // which shows as a negative top padding.
            Assert.Equal(-400, form.padding.top);
            AppRun.Do("touch 540,1800", "lift", "wait 0.2");
            // A tap outside the field leaves the form lifted while the keyboard stays open; only
            // closing the keyboard resets it.
            Assert.Equal(-400, form.padding.top);
            AppRun.Do("keyboard 0", "wait 0.2");
            Assert.Equal(0, form.padding.top);
        }
    }
}
