/*
 * Keeps the info panel in step with the selected exhibit. On ExhibitClicked it fills the name,
 * price, company and description texts, loads the company logo and builds its own preview copy of
 * the model. On UserLogout it resets those fields, clears the logo and previews the welcome
 * object. Both paths stop this component's coroutines first, so a logo load or retry started for
 * an earlier exhibit cannot finish later and replace the current logo.
 */
using DorriVia.OBJ;
using DorriVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace DorriVia
{
	public class InfoMenuController : MonoBehaviour
	{
		/// <summary>
		/// Only one preview copy exists; each Setup3DPreview destroys the previous one.
		/// </summary>
		private ViewObject previewClone;

		private void Awake()
		{
			BasicsApp.root.uiEventManager.AddListener("ExhibitClicked", OnExhibitClicked);
			BasicsApp.root.appEventManager.AddListener("UserLogout", OnUserLogout);
		}

		private void OnExhibitClicked(EventPayload payload)
		{
			ExhibitItemController exhibitItemController = payload.GetPayloadData<ExhibitItemController>();
			if (exhibitItemController != null)
			{
				DorriViaApp.root.view.exhibitName.text = exhibitItemController.exhibit.Name;
				DorriViaApp.root.view.priceTag.text = exhibitItemController.exhibit.Price;
				DorriViaApp.root.view.objectInfo.text = exhibitItemController.showroom.Customer.CompanyName;
				DorriViaApp.root.view.objectDescription.text = exhibitItemController.exhibit.Description;

				StopAllCoroutines();
				InitCompanyLogo(exhibitItemController);
				Setup3DPreview(exhibitItemController.viewObject);
			}
		}

		private void OnUserLogout(EventPayload payload)
		{
			DorriViaApp.root.view.exhibitName.text = "Willkommen";
			DorriViaApp.root.view.priceTag.text = string.Empty;
			DorriViaApp.root.view.objectInfo.text = "Willkommen";
			DorriViaApp.root.view.objectDescription.text = string.Empty;

			StopAllCoroutines();
			DorriViaApp.root.view.currentLogo.sprite = null;
			Setup3DPreview(DorriViaApp.root.view.welcomeOBJ);
		}

		private void InitCompanyLogo(ExhibitItemController exhibitItemController)
		{
			// The catch covers only the synchronous part, such as a missing showroom or Customer;
			// the load callback runs later, outside it.
			try
			{
				if (exhibitItemController.showroom.Customer.CompanyLogo != null)
				{
					StartCoroutine(Utils.FileUtility.LoadImageFromWWW(exhibitItemController.showroom.Customer.CompanyLogo.StorageUrl, (texture) =>
					{
						if (texture != null)
						{
							DorriViaApp.root.view.currentLogo.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
							DorriViaApp.root.view.currentLogo.color = Color.white;
						}
						else//load logo again
						{
							Debug.Log("Could not load company logo, trying again...");
							// Failed loads retry every 3 seconds with the same exhibit until a
							// texture arrives or StopAllCoroutines cancels the chain.
							StartCoroutine(AppUtility.WaitForSeconds(() =>
							{
								InitCompanyLogo(exhibitItemController);
							}, 3));
						}
					}));
				}
			}
			catch (System.NullReferenceException e)
			{
				Debug.Log("Could not load company logo " + e);
			}
		}

		private void Setup3DPreview(ViewObject viewObject)
		{
			if (previewClone != null)
			{
				Destroy(previewClone.gameObject);
			}
			previewClone = Instantiate(viewObject);
			// Unlike AppController's copy, this one goes to the "3DPreview" layer, is placed at
			// the preview camera handle, and has shadow receiving turned off on all its renderers.
			ObjUtility.ChangeLayerRecursive(previewClone.gameObject, "3DPreview");
			previewClone.ToggleVisibility(true, true, false);
			previewClone.transform.position = DorriViaApp.root.view.previewCameraHandle.transform.position;

			Renderer[] rend = previewClone.GetComponentsInChildren<Renderer>();
			foreach (Renderer rendererComponent in rend)
			{
				rendererComponent.receiveShadows = false;
			}

			// Uses the preview camera controller with a last argument of 1.5, where
			// AppController's 3D view passes 2.0.
			DorriViaApp.root.previewCameraController.LookToViewObject(previewClone, Vector3.zero, new Vector3(10, 0, 0), false, 1.5f);
		}
	}
}
