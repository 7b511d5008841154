/*
 * Starts the full app through AppRun and checks start-up behaviour, keyboard shortcuts, grid
 * layout and the event-driven UI components. Each test disposes its AppRun with using. The
 * start-up test opens three in a row: the second reuses the first's data folder so saved
 * preferences carry over, and the third runs with the Localization folder moved away.
 */
using System.Linq;
using System.IO;
using DorriVia.Utils;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DorriVia.Tests
{
    public class StartTests
    {
        static GameObject Find(string path) => Player.Find(path);

        [Fact]
        public void StartUpLocalizesShowsTheWelcomeModelRetriesTheGuestAndPopsTheTutorialOnce()
        {
            string data;
            using (var app = new AppRun())
            {
                // Kept so the second session starts on the same data and sees what the first one
                // saved.
                data = app.Data;
                Assert.NotNull(BasicsApp.root);
                Assert.NotNull(DorriViaApp.root);
                Assert.Equal("SHOWROOMS", Find("MainCanvas/RoomMenu/Title").GetComponent<TMP_Text>().text);
                Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "Localization", "defaultLanguage.json")));
                // Gives the welcome model time to show and the guest login time to fail and be
                // retried before the checks below.
                Player.Wait(4.5f);
                Assert.Contains(Object.FindObjectsOfType<OBJ.ViewObject>(), v => v.gameObject.layer == LayerMask.NameToLayer("3dView") && v.GetComponentInChildren<Renderer>().enabled);
                Assert.True(AppRun.Logged("Could not login to WelriRex... trying again"));
                Assert.Contains("trigger WELCOME", Player.Show(Find("TabletHands")));
                Assert.True(Find("TutorialPanel").activeInHierarchy);
                AppRun.Do("click TutorialConfirmButton");
                Assert.False(Find("TutorialPanel").activeInHierarchy);
            }
            using (new AppRun(data: data))
            {
                // GetInt returns the default 1 when the key is missing, so 0 proves the first
                // session stored the confirmed tutorial.
                Assert.Equal(0, PlayerPrefs.GetInt("welcomeTutorial", 1));
                Player.Wait(4f);
                Assert.False(Find("TutorialPanel").activeInHierarchy);
                Assert.DoesNotContain("trigger", Player.Show(Find("TabletHands")));
            }
            // Without a writable Localization folder (as on Android) the built-in table is used all the same.
            string folder = Path.Combine(Application.streamingAssetsPath, "Localization");
            // Clears the private static dictionary left by the earlier sessions, so the third
            // start cannot pass just by reusing it.
            typeof(StringTable).GetField("currentDictionary", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // Moving it back in finally keeps the folder in place for other tests even when the
            // assertion fails.
            Directory.Move(folder, folder + ".away");
            try
            {
                using (new AppRun())
                    Assert.Equal("SHOWROOMS", Find("MainCanvas/RoomMenu/Title").GetComponent<TMP_Text>().text);
            }
            finally { Directory.Move(folder + ".away", folder); }
        }

        [Fact]
        public void F9TogglesThePerformanceOverlayAndShiftArrowsStepQuality()
        {
            using var app = new AppRun();
            var overlay = Find("PerformanceCounter").GetComponent<CanvasGroup>();
            AppRun.Do("key F9");
            Assert.Equal(1, overlay.alpha);
            // More than a second gives the counter time to write its text at least once.
            Player.Wait(1.2f);
            Assert.StartsWith("Current FPS", Find("FpsText").GetComponent<TMP_Text>().text);
            AppRun.Do("key F9");
            Assert.Equal(0, overlay.alpha);
            // One step down must log Medium and one step back up High; only the last log line is
            // checked.
            AppRun.Do("key LeftShift DownArrow");
            Assert.Equal("Quality level: Medium", Player.Log.Last());
            AppRun.Do("key LeftShift UpArrow");
            Assert.Equal("Quality level: High", Player.Log.Last());
        }

        [Fact]
        public void GridCellsFollowTheCanvasWidthAndItemsTakeTheirWidth()
        {
            using var app = new AppRun();
            // Two frames let the layout pass set the cell size before it is read.
            Player.Frames(2);
            Vector2 cell = DorriViaApp.root.uiController.cellSize;
            Assert.Equal(Screen.width / 2f, cell.x);
            var item = Object.Instantiate(DorriViaApp.root.view.exhibitViewPrefab, DorriViaApp.root.view.exhibitContainer.transform);
            Player.Frames(2);
            Assert.Equal(cell.x, item.GetComponent<RectTransform>().sizeDelta.x);
            Assert.Equal(cell.y, item.GetComponent<LayoutElement>().minHeight);
            // Cells twice as tall as wide, three columns: a third of the width each, the ratio kept.
            var grid = new GameObject("Grid", typeof(RectTransform), typeof(GridLayoutGroup), typeof(GridLayoutScaler));
            // On a 900-pixel-wide screen the expected size is 300 by 600.
            grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(100, 200);
            Player.Frame();
            Assert.Equal(new Vector2(Screen.width / 3f, Screen.width * 2 / 3f), grid.GetComponent<GridLayoutGroup>().cellSize);
        }

        [Fact]
        public void TabMovesToThePasswordAndReturnClicksLogin()
        {
            using var app = new AppRun();
            AppRun.Do("focus LoginEmail", "key Tab");
            Assert.True(DorriViaApp.root.view.loginPassword.isFocused);
            AppRun.Do("key Return");
            // The error text may appear frames later, so it is polled.
            Assert.True(Player.WaitFor(() => Find("LoginErrorText").activeSelf));
        }

        [Fact]
        public void EventComponentsReactToTheirEvents()
        {
            using var app = new AppRun();
            var ui = BasicsApp.root.appEventManager;
            // The payload's true or false sets whether the loading image is shown.
            ui.Trigger("Loading", new EventPayload(true));
            Assert.True(Find("LoadingImage").activeSelf);
            ui.Trigger("Loading", new EventPayload(false));
            Assert.False(Find("LoadingImage").activeSelf);

            var panel = new GameObject("panel", typeof(RectTransform));
            var slide = panel.AddComponent<OnEventToggleSlideAnchor>();
            slide.targetAnchor = new Vector4(1, 0, 2, 1);
            slide.animTime = 0.1f;
            var menu = new GameObject("menu", typeof(RectTransform));
            // The menu stays inactive while its fields are set; Unity runs no Awake or OnEnable on
            // an inactive object, so those see the event manager and name only once it is
            // activated.
            menu.SetActive(false);
            var canvas = menu.AddComponent<Canvas>();
            var move = menu.AddComponent<OnEventToggleSlideAnchorPosition>();
            move.eventManager = ui;
            move.eventName = "Slide";
            move.targetAnchorPosition = new Vector2(300, 0);
            move.animTime = 0.1f;
            move.hideWhenReached = true;
            menu.SetActive(true);
            slide.Toggle();
            ui.Trigger("Slide", new EventPayload(null));
            // 0.3 seconds is three times the 0.1-second animation time, so both slides have
            // finished.
            Player.Wait(0.3f);
            // The x and y of targetAnchor end up as anchorMin.
            Assert.True(panel.GetComponent<RectTransform>().anchorMin == new Vector2(1, 0));
            Assert.True(menu.GetComponent<RectTransform>().anchoredPosition == new Vector2(300, 0));
            // With hideWhenReached set, reaching the position disables the Canvas.
            Assert.False(canvas.enabled);

            var button = new GameObject("button").AddComponent<Button>();
            var callback = button.gameObject.AddComponent<OnEventCallback>();
            int clicks = 0;
            callback.TriggerFunction(new EventPayload((UnityEngine.Events.UnityAction)(() => clicks++)));
            callback.TriggerFunction(new EventPayload((UnityEngine.Events.UnityAction)(() => clicks += 10)));
            // Only the last callback takes effect: had both run, one click would give 11 rather
            // than 10.
            button.onClick.Invoke();
            Assert.Equal(10, clicks);
        }
    }
}
