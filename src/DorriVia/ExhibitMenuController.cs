/*
 * Fills the exhibit container when a showroom is chosen. All existing tiles are hidden first. If
 * the showroom's item has no cached exhibits, they are fetched from the web controller. Tiles are
 * created for exhibits not seen before, and then the tiles belonging to that showroom are shown.
 * Tiles persist across showroom switches and are toggled active rather than rebuilt.
 */
using System.Collections.Generic;
using DorriVia.Utils;
using WelriRex.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DorriVia
{
	public class ExhibitMenuController : MonoBehaviour
	{
		private ShowroomItemController showroomItemController;
		private List<ExhibitItemController> exhibitItemControllers;
		/// <summary>
		/// Exhibits that already have a tile; used to skip duplicates by Id.
		/// </summary>
		private List<Exhibit> exhibits;

		private void Awake()
		{
			exhibitItemControllers = new List<ExhibitItemController>();
			exhibits = new List<Exhibit>();

			BasicsApp.root.uiEventManager.AddListener("ShowroomClicked", OnShowroomClicked);
		}

		private void OnShowroomClicked(EventPayload payload)
		{
			HideExhibits();

			ShowroomItemController sr = payload.GetPayloadData<ShowroomItemController>();
			if (sr != null)
			{
				showroomItemController = sr;
				DorriViaApp.root.view.roomName.text = showroomItemController.showroom.Name;
				// An empty fetched list also leaves Count at zero, so such a showroom is fetched
				// again on every click.
				if (showroomItemController.exhibits.Count == 0)
				{
					BasicsApp.root.appEventManager.Trigger<bool>("ExhibitsLoading", true);
					DorriViaApp.root.webController.GetExhibitsForShowroom(sr.showroom, (exhibitList) =>
					{
						// Cached on the showroom item so later clicks skip the fetch.
						sr.exhibits = exhibitList;

						BasicsApp.root.appEventManager.Trigger<bool>("ExhibitsLoading", false);

						foreach (Exhibit exhibit in sr.exhibits)
						{
							CreateSingleExhibit(sr.showroom, exhibit, DorriViaApp.root.view.exhibitContainer);
						}

						ShowExhibitsForRoom(sr.showroom);
					});
				}
				else
				{
					foreach (Exhibit exhibit in sr.exhibits)
					{
						CreateSingleExhibit(sr.showroom, exhibit, DorriViaApp.root.view.exhibitContainer);
					}
					ShowExhibitsForRoom(sr.showroom);
				}
			}
		}

		private void CreateSingleExhibit(Showroom showroom, Exhibit exhibit, GameObject container)
		{
			// Deduplication is by exhibit Id across all showrooms, so an exhibit that already has
			// a tile keeps the showroom it was first created with.
			if (exhibits.Find(e => e.Id == exhibit.Id) == null)
			{
				GameObject exhibitPrefab = Instantiate(DorriViaApp.root.view.exhibitViewPrefab, container.transform);
				ExhibitItemController exhibitItemController = exhibitPrefab.GetComponent<ExhibitItemController>();
				exhibitItemController.exhibit = exhibit;
				exhibitItemController.showroom = showroom;
				exhibits.Add(exhibit);
				exhibitItemControllers.Add(exhibitItemController);
			}
		}

		private void ShowExhibitsForRoom(Showroom showroom)
		{
			foreach (ExhibitItemController exhibitItemController in exhibitItemControllers)
			{
				// Matches by showroom Id, so only tiles created for this showroom reappear.
				if (exhibitItemController.showroom.Id == showroom.Id)
				{
					exhibitItemController.gameObject.SetActive(true);
				}
			}
		}

		private void HideExhibits()
		{
			foreach (ExhibitItemController exhibitItemController in exhibitItemControllers)
			{
				exhibitItemController.gameObject.SetActive(false);
			}
		}

		private void ClearExhibits()
		{
			foreach (ExhibitItemController exhibitItemController in exhibitItemControllers)
			{
				Destroy(exhibitItemController.gameObject);
			}
			exhibitItemControllers.Clear();
		}
	}
}
