/*
 * Drives one exhibit tile in the exhibit menu. The tile shows the exhibit's name and thumbnail. On
 * click it loads the exhibit's OBJ model once, caches it in viewObject and announces itself
 * through the ExhibitClicked UI event. Loading status is broadcast through the Loading app event
 * while the model downloads.
 */
using System.Collections.Generic;
using System.IO;
using DorriVia.OBJ;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorriVia.Utils;
using WelriRex.Models;
using UnityEngine.EventSystems;

namespace DorriVia
{
	public class ExhibitItemController : MonoBehaviour
	{
		/// <summary>
		/// Assigned by the menu right after instantiation; Start reads exhibit, so it must be set
		/// before the first frame.
		/// </summary>
		[HideInInspector] public Exhibit exhibit;
		[HideInInspector] public Showroom showroom;
		[HideInInspector] public ViewObject viewObject;

		public GameObject loadingCircle;
		public Image thumb;
		public TMP_Text exhibitName;

		private bool initDone;
		private bool wasDisabled;

		void Start()
		{
			GetComponentInChildren<Button>().onClick.AddListener(() => OnExhibitClicked());

			SetupExhibit();
		}

		private void OnEnable()
		{
			// On first activation OnEnable runs before Start while wasDisabled is still false, so
			// setup is not doubled. Later re-enables repeat setup only while the thumbnail has not
			// loaded.
			if (!initDone && wasDisabled)
			{
				SetupExhibit();
			}
		}

		private void OnDisable()
		{
			wasDisabled = true;
		}

		private void SetupExhibit()
		{
			exhibitName.text = exhibit.Name;

			InitThumbnail();
		}

		private void InitThumbnail()
		{
			loadingCircle.SetActive(true);
			StartCoroutine(Utils.FileUtility.LoadImageFromWWW(exhibit.Thumb.StorageUrl, (texture) =>
			{
				if (texture != null)
				{
					thumb.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
					thumb.color = Color.white;
					initDone = true;
				}
				else
				{//load thumbnail again
					// Retries at once, with no delay, until a texture arrives.
					InitThumbnail();
				}
				loadingCircle.SetActive(false);
			}));
		}

		/// <summary>
		/// Starts OBJ Loading and passes ViewObject to callback
		/// </summary>
		private void OnExhibitClicked()
		{
			if (viewObject == null)
			{
				List<ExhibitFile> exhibitFiles = exhibit.ExhibitFiles;
				string obj = string.Empty;
				string mtl = string.Empty;
				Dictionary<string, string> tex = new Dictionary<string, string>();
				string json = string.Empty;

				// Extensions are matched with Contains, and the first matching branch wins; the
				// last model file in the list is used. Other files become textures keyed by file
				// name, so a repeated name makes Add throw.
				foreach (ExhibitFile exhibitFile in exhibitFiles)
				{
					if (exhibitFile.FileExtension.Contains("obj"))
					{
						obj = exhibitFile.StorageUrl;
					}
					else if (exhibitFile.FileExtension.Contains("mtl"))
					{
						mtl = exhibitFile.StorageUrl;
					}
					else if (exhibitFile.FileExtension.Contains(".json"))
					{
						json = exhibitFile.StorageUrl;
					}
					else
					{
						tex.Add(exhibitFile.FileName, exhibitFile.StorageUrl);
					}
				}

				// Without a model file nothing loads and no event fires.
				if (!obj.Equals(string.Empty))
				{
					BasicsApp.root.appEventManager.Trigger<bool>("Loading", true);
					StartCoroutine(OBJ.FileUtility.LoadOBJFromURL(obj, mtl, tex, json, (viewobject) =>
					{
						viewObject = viewobject;
						viewobject.ToggleVisibility();
						BasicsApp.root.appEventManager.Trigger<bool>("Loading", false);
						// Raised only after the model is cached, so handlers can read viewObject.
						BasicsApp.root.uiEventManager.Trigger("ExhibitClicked", new EventPayload(this));
					}));
				}

			}
			else
			{
				BasicsApp.root.uiEventManager.Trigger("ExhibitClicked", new EventPayload(this));
			}

		}
	}
}
