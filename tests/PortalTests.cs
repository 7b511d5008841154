/*
 * Runs the app against a portal started for each test and drives it as a user would, through typed
 * fields, clicks and app events. List contents are read back as strings by Items, so a whole list
 * can be compared in one step. Until turns a timed-out wait into a failure, Count subscribes to an
 * app event and returns a counter, and Run starts one request coroutine on the session controller
 * and waits for its callback. Tests that reuse one data folder across two AppRun blocks check what
 * persists between starts; others build their own sessions to check authorization and error
 * handling directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WelriRex;
using WelriRex.Models;
using WelriRex.Requests;
using Xunit;

namespace DorriVia.Tests
{
    /// <summary>The issue-4 jobs: the app against the portal stand-in, driven as a user does.</summary>
    public class PortalTests
    {
        static View V => DorriViaApp.root.view;
        /// <summary>
        /// The tint put on fields whose input is rejected; compared exactly, so it must match the
        /// app's colour.
        /// </summary>
        static readonly Color Red = new Color(1f, 0.78f, 0.78f);

        // "Name (second word of the location)", "+" when the thumbnail arrived; active items only.
        static string[] Items(GameObject container) => container.GetComponentsInChildren<Transform>(true).Where(t => t.parent == container.transform).Where(t => t.gameObject.activeSelf)
            .Select(t => t.Find("Name").GetComponent<TMP_Text>().text + (t.Find("SubText") is Transform s ? " (" + s.GetComponent<TMP_Text>().text + ")" : "")
                + (t.Find("Thumb").GetComponent<Image>().sprite != null ? " +" : "")).ToArray();

        /// <summary>
        /// Fails with "timed out" instead of hanging when the condition never becomes true.
        /// </summary>
        static void Until(Func<bool> condition) => Assert.True(Player.WaitFor(condition), "timed out");
        /// <summary>
        /// Keeps polling until the active items match in order, since thumbnails and lists arrive
        /// asynchronously.
        /// </summary>
        static void UntilItems(GameObject container, params string[] items) => Until(() => Items(container).SequenceEqual(items));
        /// <summary>
        /// The expected guest list: both premium showrooms, each with its thumbnail loaded.
        /// </summary>
        static readonly string[] Premium = { "Nordhaus Wohnzimmer (Hamburg) +", "Suedwerk Esszimmer (Muenchen) +" };

        /// <summary>
        /// The listener must be added before the action it counts. Each call adds another listener
        /// with its own counter, held in the closure.
        /// </summary>
        static Func<int> Count(string evt)
        {
            int n = 0;
            BasicsApp.root.appEventManager.AddListener(evt, _ => n++);
            return () => n;
        }

        static void Click(Transform item)
        {
            // Invokes the button directly instead of simulating a touch, then advances a frame so
            // the handlers' effects show.
            item.GetComponent<Button>().onClick.Invoke();
            Player.Frame();
        }

        static void Login(string password) => AppRun.Do("type LoginEmail anna@example.com", "type LoginPassword " + password, "click LoginButton");

        // Runs one WelriRex request on the app's session controller until its callback.
        static Result Run(Func<Action<Result>, IEnumerator> request)
        {
            // Stays null until the request calls back, which is what Until waits for.
            Result result = null;
            DorriViaApp.root.sessionController.StartCoroutine(request(r => result = r));
            Until(() => result != null);
            return result;
        }

        [Fact]
        public void StartCreatesAGuestListsThePremiumShowroomsAndTheNextStartRestoresIt()
        {
            using var portal = new PortalRun();
            string data = AppRun.NewDataFolder(), guest;
            using (new AppRun(portal.Url, data))
            {
                UntilItems(V.guestRoomContainer, Premium);
                // The guest id is kept to check that the second start reuses it.
                guest = DorriViaApp.root.sessionController.Guest.Id;
                // A customer whose location is a single word.
                Showroom first = V.guestRoomContainer.transform.GetChild(0).GetComponent<ShowroomItemController>().showroom;
                // The new item's showroom is set after Instantiate; the list is expected to show
                // it with its location and the copied thumbnail.
                UnityEngine.Object.Instantiate(V.showroomViewPrefab, V.guestRoomContainer.transform).GetComponent<ShowroomItemController>().showroom =
                    new Showroom { Name = "Nordhaus Lager", Customer = new Customer { Location = "Hamburg" }, Thumb = first.Thumb };
                UntilItems(V.guestRoomContainer, Premium.Append("Nordhaus Lager (Hamburg) +").ToArray());
            }
            using (new AppRun(portal.Url, data))
            {
                // On the second start with the same data folder, only the portal's showrooms
                // return, and the guest is restored rather than created again.
                UntilItems(V.guestRoomContainer, Premium);
                Assert.Equal(guest, DorriViaApp.root.sessionController.Guest.Id);
            }
        }

        [Fact]
        public void SearchHidesGuestShowroomsWithoutTheTextInAnyCase()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            UntilItems(V.guestRoomContainer, Premium);
            // "WERK" matches only Suedwerk, so matching ignores case.
            AppRun.Do("type SearchField WERK");
            Assert.Equal(new[] { Premium[1] }, Items(V.guestRoomContainer));
            // An empty search shows every showroom again.
            AppRun.Do("type SearchField");
            Assert.Equal(Premium, Items(V.guestRoomContainer));
        }

        [Fact]
        public void OpeningAShowroomListsItsExhibitsFetchedOnceAndHidesThoseBefore()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            UntilItems(V.guestRoomContainer, Premium);
            int fetches = 0;
            // Counts only true payloads, i.e. the start of each fetch.
            BasicsApp.root.appEventManager.AddListener("ExhibitsLoading", p => fetches += p.GetPayloadData<bool>() ? 1 : 0);
            Transform nordhaus = V.guestRoomContainer.transform.GetChild(0), suedwerk = V.guestRoomContainer.transform.GetChild(1);
            Click(nordhaus);
            UntilItems(V.exhibitContainer, "Sofa Alster +", "Sessel Elbe +");
            Assert.Equal("Nordhaus Wohnzimmer", V.roomName.text);
            Click(suedwerk);
            UntilItems(V.exhibitContainer, "Tisch Isar +", "Stuhl Au +");
            Click(nordhaus);
            // Reopening Nordhaus shows its exhibits at once, from data already fetched.
            Assert.Equal(new[] { "Sofa Alster +", "Sessel Elbe +" }, Items(V.exhibitContainer));
            // Two fetches for three openings: the return to a showroom already seen is not fetched
            // again.
            Assert.Equal(2, fetches);
        }

        [Fact]
        public void LoginTintsAWrongPasswordThenFillsTheAccountAndTheNextStartKeepsTheEmail()
        {
            using var portal = new PortalRun();
            string data = AppRun.NewDataFolder();
            using (new AppRun(portal.Url, data))
            {
                Login("wrong");
                Until(() => V.loginErrorText.activeSelf);
                Assert.Equal("Wrong Email or Password", V.loginErrorText.GetComponent<TMP_Text>().text);
                // A failed login tints both fields.
                Assert.Equal(Red, V.loginEmail.GetComponent<Image>().color);
                Assert.Equal(Red, V.loginPassword.GetComponent<Image>().color);
                AppRun.Do("type LoginPassword anna-secret");
                // Typing into the password field clears its tint.
                Assert.Equal(Color.white, V.loginPassword.GetComponent<Image>().color);
                AppRun.Do("click LoginButton");
                UntilItems(V.userRoomContainer, "Holzkontor Entwuerfe (Leipzig) +");
                Assert.True(V.userRoomParent.activeSelf);
                Assert.Equal("anna@example.com", V.accountEmail.text);
                // The field named for the registration date is expected to hold the user's full
                // name.
                Assert.Equal("Anna Beispiel", V.accountRegisteredSince.text);
            }
            using (new AppRun(portal.Url, data))
                Assert.Equal("anna@example.com", V.loginEmail.text);
        }

        [Fact]
        public void RegisterRefusesUnequalPasswordsSignsANewEmailInAndRefusesItThen()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            var complete = Count("RegisterComplete");
            AppRun.Do("type RegisterFirstName Ben", "type RegisterLastName Neu", "type RegisterEmail ben@example.com",
                "type RegisterPassword pw-one", "type RegisterPasswordValidation pw-two", "click RegisterButton");
            // Unequal passwords tint the email field, and nothing is sent.
            Assert.Equal(Red, V.registerEmail.GetComponent<Image>().color);
            // Nothing was sent: the same email registers now, and only then is it taken.
            AppRun.Do("type RegisterPasswordValidation pw-one", "click RegisterButton");
            Until(() => complete() == 1);
            Assert.Equal("ben@example.com", V.accountEmail.text);
            Assert.Equal("Ben Neu", V.accountRegisteredSince.text);
            AppRun.Do("click RegisterButton");
            // Registering the same email again is refused, shown by the tint on the validation
            // field, while the completion count stays at 1.
            Until(() => V.registerPasswordValidation.GetComponent<Image>().color == Red);
            Assert.Equal(1, complete());
        }

        [Fact]
        public void PasswordResetCompletesForAKnownEmailOnly()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            var complete = Count("PasswordResetComplete");
            GameObject confirmation = V.emailPasswordReset.transform.parent.Find("PasswordResetConfirmText").gameObject;
            AppRun.Do("type PasswordResetEmail nobody@example.com", "click PasswordResetButton");
            // An unknown email only logs the error; the loading image must also be gone before the
            // confirmation is checked.
            Until(() => AppRun.Logged("No user with this email") && !V.loadingImage.activeSelf);
            Assert.False(confirmation.activeSelf);
            AppRun.Do("type PasswordResetEmail anna@example.com", "click PasswordResetButton");
            Until(() => complete() == 1 && !V.loadingImage.activeSelf);
            Assert.True(confirmation.activeSelf);
            // Only a known email shows the confirmation text.
            Assert.Equal("We sent you an Email with further instructions to reset your password.", confirmation.GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void LogoutDropsTheUserShowroomsReloadsTheGuestOnesAndWelcomesAgain()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            UntilItems(V.guestRoomContainer, Premium);
            GameObject account = V.accountEmail.transform.parent.gameObject;
            Assert.False(account.activeSelf);
            Click(V.guestRoomContainer.transform.GetChild(0));
            UntilItems(V.exhibitContainer, "Sofa Alster +", "Sessel Elbe +");
            AppRun.Do("click MainCanvas/RoomMenu/ExhibitContainer/ExhibitItem(Clone)");
            Until(() => V.currentLogo.sprite != null);
            Login("anna-secret");
            UntilItems(V.userRoomContainer, "Holzkontor Entwuerfe (Leipzig) +");
            Assert.True(account.activeSelf);
            var guestLoads = Count("GuestShowroomsLoaded");
            // True when the welcome model is placed at the preview camera handle, i.e. shown in
            // the preview.
            Func<bool> welcomePreview = () => UnityEngine.Object.FindObjectsOfType<DorriVia.OBJ.ViewObject>()
                .Any(o => o.name == "WelcomeOBJ(Clone)" && o.transform.position == V.previewCameraHandle.transform.position);
            Assert.False(welcomePreview());
            AppRun.Do("click LogoutButton");
            // Logout reloads the guest showrooms exactly once.
            Until(() => guestLoads() == 1 && Items(V.guestRoomContainer).SequenceEqual(Premium));
            Assert.Empty(Items(V.userRoomContainer));
            Assert.False(V.userRoomParent.activeSelf);
            Assert.Equal("Willkommen", V.exhibitName.text);
            Assert.True(welcomePreview());
            Assert.Null(V.currentLogo.sprite);
            Assert.NotNull(V.previewImage);
            Assert.False(account.activeSelf);
            // Guest browsing keeps working after logout, down to loading an exhibit's logo.
            Click(V.guestRoomContainer.transform.GetChild(0));
            UntilItems(V.exhibitContainer, "Sofa Alster +", "Sessel Elbe +");
            AppRun.Do("click MainCanvas/RoomMenu/ExhibitContainer/ExhibitItem(Clone)");
            Until(() => V.currentLogo.sprite != null);
        }

        [Fact]
        public void InitSessionListsTheCustomersPublicShowroomsAndSignsTheVoucherUserIn()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            UntilItems(V.guestRoomContainer, Premium);
            var logins = Count("UserLogin");
            // Takes a customer id and a transfer token.
            DorriViaApp.root.webController.InitSession("holzkontor", "transfer-anna");
            // The guest list is replaced by the customer's public showrooms.
            UntilItems(V.guestRoomContainer, "Holzkontor Buero (Leipzig) +");
            // The transfer token also signs the user in.
            Until(() => logins() == 1 && V.accountEmail.text == "anna@example.com");
        }

        [Fact]
        public void ShowroomDataGivesBackTheExhibitsAddedForAShowroom()
        {
            var data = new ShowroomData();
            Showroom room = new Showroom { Id = 1 };
            Exhibit[] exhibits = { new Exhibit { Id = 11 }, new Exhibit { Id = 12 }, new Exhibit { Id = 13 } };
            data.AddExhibitToShowroom(room, exhibits[0]);
            data.AddExhibitsToShowroom(room, new List<Exhibit> { exhibits[1], exhibits[2] });
            // A single add and a list add accumulate, in the order added.
            Assert.Equal(exhibits, data.GetExhibitsForShowroom(room));
            // A showroom never added gives null rather than an empty list.
            Assert.Null(data.GetExhibitsForShowroom(new Showroom { Id = 2 }));
        }

        [Fact]
        public void StartRetriesWhileThePortalIsDownAndRecoversWhenItComesUp()
        {
            // Binding to port 0 gets a free port; stopping the listener leaves nothing answering
            // on it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using var app = new AppRun(url);
            // The app keeps retrying while nothing listens.
            Until(() => AppRun.Logged("Could not login to WelriRex... trying again"));
            // The portal now comes up on the same URL the app is already retrying.
            using var portal = Portal.PortalServer.Create(new[] { "--urls", url });
            portal.Start();
            UntilItems(V.guestRoomContainer, Premium);
        }

        [Fact]
        public void GuestReadsNeedTheRightHmac()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            UntilItems(V.guestRoomContainer, Premium);
            Result Read(string key)
            {
                // Its own guest session with the given key, reusing the app's guest id, so only
                // the key differs.
                var session = new GuestSession(new Connection(portal.Url), key);
                session.SetGuestId(DorriViaApp.root.sessionController.Guest.Id);
                return Run(done => new GuestReadsShowroomsByRealm { RealmId = "default" }.Execute(session, (r, _) => done(r)));
            }
            Assert.Equal("Unauthorized", Read("wrong-key").ResponseStatus.ErrorCode);
            // The key the running app's portal accepts.
            Assert.True(Read("YOUR_API_KEY").Success);
        }

        [Fact]
        public void ListReadsReportAPlainTextErrorPageAsAFailure()
        {
            // A gateway in front of the portal that answers every request with an HTML 502.
            var gateway = new TcpListener(IPAddress.Loopback, 0);
            gateway.Start();
            // Each connection gets one read of the request and a fixed 502 reply with a 16-byte
            // HTML body, then closes; the task is left running until the listener stops.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    using TcpClient client = await gateway.AcceptTcpClientAsync();
                    NetworkStream stream = client.GetStream();
                    await stream.ReadAsync(new byte[8192]);
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Type: text/html\r\nContent-Length: 16\r\nConnection: close\r\n\r\n<h1>Gateway</h1>"));
                }
            });
            using var app = new AppRun();
            string url = "http://127.0.0.1:" + ((IPEndPoint)gateway.LocalEndpoint).Port;
            var guest = new GuestSession(new Connection(url), "YOUR_API_KEY");
            var user = new UserSession(new Connection(url));
            var raised = new List<Result>();
            // Collects every result passed to the request error hook; reset in finally so later
            // tests see no handler.
            Session.requestError = raised.Add;
            try
            {
                Result[] results =
                {
                    Run(done => new GuestReadsExhibitsByShowroom { ShowroomId = 1 }.Execute(guest, (r, _) => done(r))),
                    Run(done => new GuestReadsShowroomsByRealm { RealmId = "default" }.Execute(guest, (r, _) => done(r))),
                    Run(done => new GuestReadsShowroomsByCustomer { CustomerId = "holzkontor" }.Execute(guest, (r, _) => done(r))),
                    Run(done => new ReadShowroomsByUserSelf().Execute(user, (r, _) => done(r))),
                };
                // A body that is not JSON is reported as a failure with the code "Unbekannt".
                Assert.All(results, r => Assert.Equal((false, "Unbekannt"), (r.Success, r.ResponseStatus.ErrorCode)));
                // Each failure is also handed to the error hook.
                Assert.All(results, r => Assert.Contains(r, raised));
            }
            finally
            {
                Session.requestError = null;
                gateway.Stop();
            }
        }

        [Fact]
        public void ATokenIsRefusedOnceSignedOut()
        {
            using var portal = new PortalRun();
            using var app = new AppRun(portal.Url);
            Login("anna-secret");
            Until(() => V.accountEmail.text == "anna@example.com");
            var session = new UserSession(new Connection(portal.Url));
            // A separate session that carries the app's bearer token.
            session.SetToken(DorriViaApp.root.sessionController.Signing.BearerToken);
            Result ReadSelf() => Run(done => new ReadUserSelf().Execute(session, (r, _) => done(r)));
            Assert.True(ReadSelf().Success);
            var logouts = Count("UserLogout");
            AppRun.Do("click LogoutButton");
            Until(() => logouts() == 1);
            // The same token is refused after logout.
            Assert.Equal("Unauthorized", ReadSelf().ResponseStatus.ErrorCode);
        }
    }
}
