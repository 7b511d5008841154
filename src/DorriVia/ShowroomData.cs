/*
 * Holds the showroom lists fetched by WebController, which ShowroomMenuController reads to build
 * its views, plus a cache that maps each showroom to its exhibits.
 */
using System.Collections.Generic;
using WelriRex.Models;
using WelriRex.Requests;
using UnityEngine;

namespace DorriVia
{
    /// <summary>
    /// This script handles showroom and exhibit data.
    /// </summary>
    public class ShowroomData
    {
        public List<Showroom> currentPublicShowrooms;
        public List<Showroom> currentUserShowrooms;

        /// <summary>
        /// Keyed by the Showroom object itself, so lookups depend on Showroom's equality. An entry
        /// exists only once an exhibit has been added, so an empty list passed to
        /// AddExhibitsToShowroom creates none.
        /// </summary>
        private Dictionary<Showroom, List<Exhibit>> showroomDictionary = new Dictionary<Showroom, List<Exhibit>>();

        public void AddExhibitToShowroom(Showroom showroom, Exhibit exhibit)
        {
            if (!showroomDictionary.TryGetValue(showroom, out var exhibitList))
            {
                exhibitList = new List<Exhibit>();
                showroomDictionary.Add(showroom, exhibitList);
            }
            exhibitList.Add(exhibit);
        }

        public void AddExhibitsToShowroom(Showroom showroom, List<Exhibit> exhibits)
        {
            foreach (Exhibit exhibit in exhibits)
            {
                AddExhibitToShowroom(showroom, exhibit);
            }
        }

        public List<Exhibit> GetExhibitsForShowroom(Showroom showroom)
        {
            // A showroom with no stored exhibits yields null, not an empty list. A found list is
            // the stored one, so changes to it alter the cache.
            showroomDictionary.TryGetValue(showroom, out var exhibitList);
            return exhibitList;
        }
    }
}
