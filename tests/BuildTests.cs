/*
 * Checks small parts of the app that need no running app: reading error bodies, signing guest
 * URLs, naming chat rooms, converting model sizes, delivering events and the wake order of event
 * listeners, writing preference defaults, trimming strings and reading URLs. The assembly
 * attribute turns off parallel runs for all test classes, since the tests share the static Player
 * and its scenes.
 */
using System.Reflection;
using System.Text;
using DorriVia.OBJ;
using DorriVia.Utils;
using UnityEngine;
using WelriRex;
using WelriRex.Chats;
using WelriRex.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorriVia.Tests
{
    public class BuildTests
    {
        [Fact]
        public void ResultReadsTheErrorBodyOrFallsBackToUnknown()
        {
            // A JSON error body is read into ResponseStatus; a body that is not JSON gives the
            // error code Unbekannt, and a success gives no status at all.
            var result = new Result(false, "{\"responseStatus\":{\"ErrorCode\":\"Invalid\",\"Message\":\"Bad\",\"Errors\":[{\"FieldName\":\"Email\"}]}}");
            Assert.Equal("Invalid", result.ResponseStatus.ErrorCode);
            Assert.Equal("Email", result.ResponseStatus.Errors[0].FieldName);
            Assert.Equal("Unbekannt", new Result(false, "<html>").ResponseStatus.ErrorCode);
            Assert.Null(new Result(true, "").ResponseStatus);
        }

        [Fact]
        public void GuestSessionSignsTheQueryAndTheGuest()
        {
            var session = new GuestSession(new Connection("http://host"), "key");
            session.SetGuestId("G");
            // AssembleUrl is private and reached by reflection. The guest id is appended after any
            // existing query, the hash is the Hmac of the query without the question mark, and an
            // empty guest id leaves the URL unsigned.
            MethodInfo assemble = typeof(GuestSession).GetMethod("AssembleUrl", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal("http://host/x?a=1&guest=G&hash=" + session.Hmac("a=1&guest=G"), assemble.Invoke(session, new object[] { "/x?a=1" }));
            Assert.Equal("http://host/x?guest=G&hash=" + session.Hmac("guest=G"), assemble.Invoke(session, new object[] { "/x" }));
            Assert.Matches("^[0-9a-f]{64}$", session.Hmac("guest=G"));
            session.SetGuestId(string.Empty);
            Assert.Equal("http://host/x", assemble.Invoke(session, new object[] { "/x" }));
        }

        [Fact]
        public void ExhibitUserChatNamesTheRoom()
        {
            // The room name is the exhibit id followed by the user id.
            Assert.Equal("exhibit7user3", new ExhibitUserChat().AssembleRoomName(new Exhibit { Id = 7 }, new User { Id = 3 }));
        }

        [Fact]
        public void ModelInfoUnitySizeFollowsSizeAndScale()
        {
            // Worked: in cm, sizes 100, 200 and 50 become 1, 2 and 0.5 units; in mm, 10 becomes
            // 0.01. The unit "M" in capitals is not recognised and gives -1.
            var info = new ModelInfo { Size = new Vector3(100, 200, 50) };
            info.Scale = "cm";
            Assert.True(new Vector3(1, 2, 0.5f) == info.unitySize);
            info.Size = new Vector3(10, 10, 10);
            Assert.True(new Vector3(0.1f, 0.1f, 0.1f) == info.unitySize);
            info.Scale = "mm";
            Assert.True(new Vector3(0.01f, 0.01f, 0.01f) == info.unitySize);
            Assert.Equal(-1, ModelInfo.GetScaleFromUnit("M"));
        }

        [Fact]
        public void EventManagerCreatesEventsAndDeliversPayloads()
        {
            var manager = new GameObject("events").AddComponent<EventManagerDynamic>();
            int received = 0;
            manager.AddListener("Count", payload => received = payload.GetPayloadData<int>());
            manager.Trigger<int>("Count", 5);
            Assert.Equal(5, received);
            Assert.NotNull(manager.GetEvent("Count"));
            // A payload of the wrong type returns null, unless the second argument is true, which
            // makes it throw InvalidCastException instead.
            Assert.Null(new EventPayload("text").GetPayloadData<ViewObject>());
            Assert.Throws<System.InvalidCastException>(() => new EventPayload("text").GetPayloadData<ViewObject>(true));
            Object.DestroyImmediate(manager.gameObject);

            // Awake is not ordered between objects: a toggle that wakes before its manager still hears
            // it, and one that drops its listener while disabled toggles once per event.
            var scene = new GameObject("scene");
            scene.SetActive(false);
            var toggleObject = new GameObject("toggle");
            toggleObject.transform.SetParent(scene.transform);
            var toggle = toggleObject.AddComponent<OnEventToggle>();
            // The private flag is set through reflection so the toggle removes its listener while
            // disabled.
            typeof(EventManagerComponent).GetField("removeListenerOnDisabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(toggle, true);
            var late = new GameObject("late");
            late.transform.SetParent(scene.transform);
            (toggle.eventManager = late.AddComponent<EventManagerDynamic>()).eventList.Add("Toggle");
            toggle.eventName = "Toggle";
            int heard = 0;
            toggle.actionsToTrigger.AddListener(_ => heard++);
            scene.SetActive(true);
            toggle.eventManager.Trigger("Toggle");
            // The toggle hears the event once and switches its object from active to inactive.
            Assert.Equal((1, false), (heard, toggleObject.activeSelf));
            Object.DestroyImmediate(scene);
        }

        [Fact]
        public void AppPreferencesWritesAMissingDefaultBack()
        {
            var prefs = new GameObject("prefs").AddComponent<AppPreferences>();
            string key = System.Guid.NewGuid().ToString();
            // A missing key returns the default and writes it to PlayerPrefs; later calls return
            // the stored 3 and ignore any new default.
            Assert.Equal(3, prefs.LoadIntPref(key, 3));
            Assert.Equal(3, PlayerPrefs.GetInt(key));
            Assert.Equal(3, prefs.LoadIntPref(key, 9));
            Object.DestroyImmediate(prefs.gameObject);
        }

        [Fact]
        public void StringUtilityTrimsSpacesOnly()
        {
            // Only spaces are trimmed, so a leading tab is kept.
            Assert.Equal("a b", StringUtility.Trim(new StringBuilder("  a b  ")).ToString());
            Assert.Equal("\ta", StringUtility.Trim(new StringBuilder("\ta ")).ToString());
        }

        [Fact]
        public void WebUtilityReadsCustomerAndParameters()
        {
            // The customer is read only from a run/shop path; any other path gives an empty
            // string, as does a missing parameter.
            Assert.Equal("42", WebUtility.ParseCustomerFromURL("https://x/run/shop/42?voucher=v"));
            Assert.Equal("", WebUtility.ParseCustomerFromURL("https://x/other/42"));
            Assert.Equal("v1", WebUtility.GetParameterWithName("https://x/run/a/b?customer=c&voucher=v1", "voucher"));
            Assert.Equal("", WebUtility.GetParameterWithName("https://x/run/a/b", "voucher"));
        }
    }
}
