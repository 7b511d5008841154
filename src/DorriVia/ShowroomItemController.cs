using System.Collections.Generic;
using TMPro;
using DorriVia.Utils;
using WelriRex.Models;
using UnityEngine;
using UnityEngine.UI;

namespace DorriVia
{
	/// <summary>
	/// One showroom entry in the list. Its exhibits list stays empty until the menu fetches it.
	/// </summary>
	public class ShowroomItemController : MonoBehaviour
	{
		[HideInInspector] public Showroom showroom;
		[HideInInspector] public List<Exhibit> exhibits;

		[SerializeField] private Image _thumb;
		[SerializeField] private GameObject _loadingCircle;
		[SerializeField] private TMP_Text _showroomName;
		[SerializeField] private TMP_Text _subText;

		private void Start()
		{
			exhibits = new List<Exhibit>();
			GetComponentInChildren<Button>().onClick.AddListener(OnShowroomClicked);

			SetupRoom();
		}

		private void OnShowroomClicked()
		{
			BasicsApp.root.uiEventManager.Trigger("ShowroomClicked", new EventPayload(this));
		}

		private void SetupRoom()
		{
			_showroomName.text = showroom.Name;
			// Shows the second space-separated word of the location, or its only word.
			string[] location = showroom.Customer.Location.Split(' ');
			_subText.text = location.Length > 1 ? location[1] : location[0];

			InitThumbnail();
		}

		/// <summary>
		/// A failed load starts a new load after 3 seconds; the loading circle stays until a
		/// texture arrives.
		/// </summary>
		private void InitThumbnail()
		{
			_loadingCircle.SetActive(true);
			StartCoroutine(FileUtility.LoadImageFromWWW(showroom.Thumb.StorageUrl, (texture) =>
			{
				if (texture != null)
				{
					_thumb.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
					_thumb.color = Color.white;
					_loadingCircle.SetActive(false);
				}
				else
				{//load thumbnail again
					StartCoroutine(AppUtility.WaitForSeconds(InitThumbnail, 3));
				}
			}));
		}
	}
}
