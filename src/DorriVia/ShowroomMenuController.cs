/*
 * Turns the showroom lists in ShowroomData into item views. When a guest or user load event
 * arrives, the matching handler destroys the views it built last time, instantiates one prefab per
 * showroom into its container and records each item's controller in the matching list. Those lists
 * are the only record of what exists, so clearing and search filtering both iterate them. Logout
 * clears the user items and hides their panel.
 */
using System.Collections.Generic;
using DorriVia.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace DorriVia
{
    public class ShowroomMenuController : MonoBehaviour
    {
        /// <summary>
        /// Tracks the instantiated items per section so a reload or logout can destroy exactly the
        /// views created earlier.
        /// </summary>
        private List<ShowroomItemController> guestShowroomItemController;
        private List<ShowroomItemController> userShowroomItemController;

        private void Awake()
        {
            guestShowroomItemController = new List<ShowroomItemController>();
            userShowroomItemController = new List<ShowroomItemController>();

            BasicsApp.root.appEventManager.AddListener("GuestShowroomsLoaded", OnGuestShowroomsLoaded);
            BasicsApp.root.appEventManager.AddListener("UserShowroomsLoaded", OnUserShowroomsLoaded);
            
            BasicsApp.root.appEventManager.AddListener("UserLogout", (payload) =>
            {
                ClearShowroomViews(userShowroomItemController);
                DorriViaApp.root.view.userRoomParent.SetActive(false);
            });
            DorriViaApp.root.view.searchInputField.onValueChanged.AddListener(OnInputFieldChanged);
        }

        private void OnGuestShowroomsLoaded(EventPayload payload)
        {
            // Clearing first stops repeated load events, such as a guest login after logout, from
            // stacking a second set of items.
            ClearShowroomViews(guestShowroomItemController);
            foreach (var exhibitShowroom in DorriViaApp.root.showroomData.currentPublicShowrooms)
                CreateSingleRoom(exhibitShowroom, DorriViaApp.root.view.guestRoomContainer, guestShowroomItemController);
            
            SortRoomsByLocation(1f, 1f);
        }

        private void OnUserShowroomsLoaded(EventPayload payload)
        {
            ClearShowroomViews(userShowroomItemController);
            foreach (var exhibitShowroom in DorriViaApp.root.showroomData.currentUserShowrooms)
                CreateSingleRoom(exhibitShowroom, DorriViaApp.root.view.userRoomContainer, userShowroomItemController);
            
            // The user panel is shown only when at least one user showroom came back; an empty
            // list hides it.
            if (DorriViaApp.root.showroomData.currentUserShowrooms.Count > 0)
                DorriViaApp.root.view.userRoomParent.SetActive(true);
            else
                DorriViaApp.root.view.userRoomParent.SetActive(false);
        }

        private void CreateSingleRoom(WelriRex.Models.Showroom showroom, GameObject container, List<ShowroomItemController> list)
        {
            var showroomPrefab = Instantiate(DorriViaApp.root.view.showroomViewPrefab, container.transform);
            var showroomController = showroomPrefab.GetComponent<ShowroomItemController>();
            // The item gets its showroom before the list adds it; the search filter later reads
            // showroom.Name from it.
            showroomController.showroom = showroom;
            list.Add(showroomController);
        }

        /// <summary>
        /// Delete all exhibit views always
        /// </summary>
        private void ClearShowroomViews(List<ShowroomItemController> list)
        {
            foreach (var showroomItem in list)
            {
                Destroy(showroomItem.gameObject);
            }
            Resources.UnloadUnusedAssets();
            list.Clear();
        }

        private void OnInputFieldChanged(string txt)
        {
            txt = txt.ToLower();
            // Only guest items are filtered, by case-insensitive substring: typing "ART" becomes
            // "art", which keeps "Modern Art" visible and hides names without it. An empty string
            // shows every item.
            foreach (var showroomItem in guestShowroomItemController)
            {
                if (txt == string.Empty || txt == null)
                    showroomItem.gameObject.SetActive(true);
                else
                {
                    var lowerName = showroomItem.showroom.Name.ToLower();
                    if (!lowerName.Contains(txt))
                        showroomItem.gameObject.SetActive(false);
                    else
                        showroomItem.gameObject.SetActive(true);
                }
            }
        }

        private void SortRoomsByLocation(float latitude, float longitude)
        {
        }
    }
}
