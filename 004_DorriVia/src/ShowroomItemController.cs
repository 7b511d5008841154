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
			// Shows the second space-separated word of the location; a location with no space
			// throws here.
			_subText.text = showroom.Customer.Location.Split(' ')[1];

			InitThumbnail();
		}

		/// <summary>
		/// A failed load starts a new load at once, with no delay and no limit.
		/// </summary>
		private void InitThumbnail()
		{
			_loadingCircle.SetActive(true);
			StartCoroutine(FileUtility.LoadImageFromWWW(showroom.Thumb.StorageUrl, (texture) =>
			{
				if (texture != null)
				{
					_thumb.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
					_thumb.color = new Color(1, 1, 1);
				}
				else
				{//load thumbnail again
					InitThumbnail();
				}
				_loadingCircle.SetActive(false);
			}));
		}
	}
}
