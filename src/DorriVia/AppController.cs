/*
 * Coordinates the app's top-level view state in response to UI and app events: which model is
 * shown in the 3D view and the AR scene, whether AR mode is on, and which canvas is visible. Awake
 * subscribes the handlers. The resume path in OnApplicationPause waits in WaitForStart until Start
 * has run and a URL-start event has arrived, then either restores the normal view or leaves the
 * view to the URL flow. Exhibit clicks and URL loads both end in Setup3DView plus
 * ARModule.ShowNewObject. Exhibit clicks and mode switches also point QualityController at the
 * active camera and model.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DorriVia.AR;
using DorriVia.OBJ;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DorriVia
{
	public class AppController : MonoBehaviour
	{
		/// <summary>
		/// Layer-moved copy shown in the 3D view; each Setup3DView destroys the old copy and makes
		/// a new one.
		/// </summary>
		private ViewObject previewClone;
		/// <summary>
		/// Last exhibit shown; resume and mode switches reuse it, and fall back to the welcome
		/// object when it is null.
		/// </summary>
		private ExhibitItemController currentItemController;

		private bool arModeEnabled;
		private bool arAdvancedMode;

		/// <summary>
		/// urlStart makes a resume skip the normal restore. startDone and urlStartFinished are the
		/// two gates WaitForStart waits on, and neither is ever reset to false once set.
		/// </summary>
		private bool urlStart;
		private bool startDone;
		private bool urlStartFinished;
		/// <summary>
		/// Limits session init and the initial quality setup to the first resume.
		/// </summary>
		private bool firstStart = true;

		/// <summary>
		/// Set by the first OnApplicationPause call of either kind; Start uses it to run the resume
		/// path itself when the engine has not yet called OnApplicationPause.
		/// </summary>
		private bool onPause;

		private void Awake()
		{
			BasicsApp.root.uiEventManager.AddListener("ExhibitClicked", OnExhibitClicked);
			BasicsApp.root.uiEventManager.AddListener("ViewModeClicked", OnViewModeClicked);
			BasicsApp.root.uiEventManager.AddListener("OcclusionButtonClicked", OnOcclusionClicked);

			BasicsApp.root.appEventManager.AddListener("URLStart", OnURLStart);
			BasicsApp.root.appEventManager.AddListener("URLStartFinished", OnURLStartFinished);

			BasicsApp.root.uiEventManager.AddListener("ShareButtonClicked", OnShareButtonClicked);
			BasicsApp.root.uiEventManager.AddListener("BrararioAPPBackButtonClicked", OnBrararioAPPBackButtonClicked);

			BasicsApp.root.appEventManager.AddListener("UserLogout", OnUserLogout);

			// Keeps the screen awake while the app runs.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// Static setting read by OBJLoader, set here in Awake ahead of the loads this
			// component starts.
			OBJLoader.shaderName = "Custom/Standard Two Sided AlphaTest";
		}

		private void Start()
		{
			// If the engine already delivered OnApplicationPause(false) before Start, that call is
			// waiting on this flag; otherwise the resume path is started here.
			startDone = true;
			if (!onPause)
			{
				OnApplicationPause(false);
			}
		}

		private void OnApplicationPause(bool pause)
		{
			// Any call marks pause handling as seen, so Start does not run the resume path a
			// second time.
			onPause = true;
			if (!pause)
			{
				// Deferred until Start and URL handling have both signalled. On a URL start the
				// callback does nothing and leaves the loaded model in place.
				StartCoroutine(WaitForStart(() =>
				{
					if (!urlStart)
					{
						if (firstStart)
						{
							DorriViaApp.root.webController.InitSession(string.Empty, string.Empty);
							if (arModeEnabled)
							{
								BasicsApp.root.uiEventManager.Trigger("ViewModeClicked");
							}

							DorriViaApp.root.qualityController.SetupQualityController(DorriViaApp.root.view.mainCamera, DorriViaApp.root.view.welcomeOBJ);

							firstStart = false;
						}

						DorriViaApp.root.view.mainCanvas.GetComponent<Canvas>().enabled = true;
						DorriViaApp.root.view.brararioAPPCanvas.GetComponent<Canvas>().enabled = false;

						// Re-sends the remembered exhibit through the same handler as a click,
						// which rebuilds the 3D view, the AR object and the quality target.
						if (currentItemController != null)
						{
							OnExhibitClicked(new EventPayload(currentItemController));
						}
						else
						{
							ShowWelcomeObj();
						}
					}
				}));
			}
			else
			{
				// Clearing urlStart on pause means the next resume restores the normal view unless
				// a new URLStart arrives first.
				urlStart = false;
			}
		}

		/// <summary>
		/// Shows a copy of viewObject in the 3D view: the copy moves to the "3dView" layer and has
		/// the first Collider found in it disabled, and the camera controller is then aimed at it.
		/// Static batching is applied to the source object, not to the copy.
		/// </summary>
		public void Setup3DView(ViewObject viewObject)
		{
			if (previewClone != null)
			{
				// Only one copy exists at a time, so the previous one is destroyed before the new
				// one is made.
				Destroy(previewClone.gameObject);
			}
			previewClone = Instantiate(viewObject);
			ObjUtility.ChangeLayerRecursive(previewClone.gameObject, "3dView");
			previewClone.ToggleVisibility(true, true, false);
			previewClone.GetComponentInChildren<Collider>().enabled = false;

			BasicsApp.root.cameraController.LookToViewObject(previewClone, Vector3.zero, new Vector3(10, 0, 0), false, 2.0f);

			StaticBatchingUtility.Combine(viewObject.gameObject);
		}

		private void OnUserLogout(EventPayload payload)
		{
			ShowWelcomeObj();
		}

		private void ShowWelcomeObj()
		{
			// ToggleVisibility is called with true before the copies are made and with false
			// afterwards, so the copies are taken in the first state and the source is left in the
			// second.
			DorriViaApp.root.view.welcomeOBJ.ToggleVisibility(true, false, false);
			Setup3DView(DorriViaApp.root.view.welcomeOBJ);
			ARModule.ShowNewObject(DorriViaApp.root.view.welcomeOBJ);
			DorriViaApp.root.view.welcomeOBJ.ToggleVisibility(false, false, false);
		}

		private void OnExhibitClicked(EventPayload payload)
		{
			ExhibitItemController itemController = payload.GetPayloadData<ExhibitItemController>();
			if (itemController != null)
			{
				Setup3DView(itemController.viewObject);
				ARModule.ShowNewObject(itemController.viewObject);

				// Stored only for a non-null payload, so a null payload leaves the previous
				// exhibit current.
				currentItemController = itemController;

				if (arModeEnabled)
				{
					// ARModule.currentViewObject may still be null here; QualityController then
					// waits for it.
					DorriViaApp.root.qualityController.SetupQualityController(ARReferences.root.arCamera, ARModule.currentViewObject);
				}
				else
				{
					DorriViaApp.root.qualityController.SetupQualityController(DorriViaApp.root.view.mainCamera, itemController.viewObject);
				}
			}
		}

		private void OnViewModeClicked(EventPayload payload)
		{
			if (arModeEnabled)
			{
				// Switching off: AR is disabled, then the main camera and its controller are
				// handed back, and the quality target becomes the current exhibit or the welcome
				// object.
				ARModule.DisableARMode();

				DorriViaApp.root.view.mainCamera.enabled = true;
				BasicsApp.root.cameraController.controllable = true;
				arModeEnabled = false;

				ViewObject viewobj;
				if (currentItemController != null)
				{
					viewobj = currentItemController.viewObject;
				}
				else
				{
					viewobj = DorriViaApp.root.view.welcomeOBJ;
				}
				DorriViaApp.root.qualityController.SetupQualityController(DorriViaApp.root.view.mainCamera, viewobj);
			}
			else
			{
				// Main camera and its controller are disabled before AR starts, and the AR camera
				// becomes the quality target.
				DorriViaApp.root.view.mainCamera.enabled = false;
				BasicsApp.root.cameraController.controllable = false;
				ARModule.EnableARMode();
				arModeEnabled = true;
				DorriViaApp.root.qualityController.SetupQualityController(ARReferences.root.arCamera, ARModule.currentViewObject);
			}

			// Listeners receive the new mode, where true means AR is now on.
			BasicsApp.root.appEventManager.Trigger<bool>("ViewModeSwitched", arModeEnabled);
		}

		private void OnOcclusionClicked(EventPayload payload)
		{
			// Toggles advanced AR. The flag tracks the state this component last requested and
			// starts off.
			if (arAdvancedMode)
			{
				ARModule.DisableAdvancedAR();
			}
			else
			{
				ARModule.EnableAdvancedAR();
			}

			arAdvancedMode = !arAdvancedMode;
		}

		private void OnURLStartFinished(EventPayload payload)
		{
			urlStartFinished = true;
		}

		private void OnURLStart(EventPayload payload)
		{
			// Also marks URL handling finished, which releases any resume waiting in WaitForStart;
			// urlStart then makes that resume skip the normal restore.
			urlStartFinished = true;
			urlStart = true;
			List<string> urlFilePaths = payload.GetPayloadData<List<string>>();
			string obj = string.Empty;
			string mtl = string.Empty;
			Dictionary<string, string> tex = new Dictionary<string, string>();
			string json = string.Empty;

			if (urlFilePaths != null)
			{
				// Files are sorted by case-insensitive extension. The last .obj, .mtl and .json
				// each win, and every other file becomes a texture keyed by its file name, so two
				// textures with the same name make Add throw. Example: [a.OBJ, a.mtl, wood.png]
				// gives obj a.OBJ, mtl a.mtl and tex {wood.png: its path}.
				foreach (string filePath in urlFilePaths)
				{
					if (Path.GetExtension(filePath).Equals(".obj", System.StringComparison.OrdinalIgnoreCase))
					{
						obj = filePath;
					}
					else if (Path.GetExtension(filePath).Equals(".mtl", System.StringComparison.OrdinalIgnoreCase))
					{
						mtl = filePath;
					}
					else if (Path.GetExtension(filePath).Equals(".json", System.StringComparison.OrdinalIgnoreCase))
					{
						json = filePath;
					}
					else
					{
						tex.Add(Path.GetFileName(filePath), filePath);
					}
				}

				Debug.Log("URLStart with Path: " + obj);

				if (obj.Equals(string.Empty))
				{
					Debug.LogError("Could not find OBJ in Intent");
					return;
				}

				StartCoroutine(FileUtility.LoadOBJFromURL(obj, mtl, tex, json, (urlViewObject) =>
				{
					//Display loaded object in AR Scene
					if (!arModeEnabled)
					{
						// Outside AR, the mode switch waits until ARModule reports setup done. The
						// object is still handed to ARModule and to the 3D view at once, without
						// waiting.
						StartCoroutine(ARModule.WaitForARSetup(() =>
						{
							BasicsApp.root.uiEventManager.Trigger("ViewModeClicked");
						}));
					}
					ARModule.ShowNewObject(urlViewObject);
					Setup3DView(urlViewObject);
					urlViewObject.ToggleVisibility();
				}));
			}
		}

		private void OnShareButtonClicked(EventPayload payload)
		{
			// Both canvas states are saved and both canvases hidden so the screenshot shows no UI;
			// the callback restores exactly the saved states.
			bool mainCanvasState = DorriViaApp.root.view.mainCanvas.GetComponent<Canvas>().enabled;
			bool trunappCanvasState = DorriViaApp.root.view.brararioAPPCanvas.GetComponent<Canvas>().enabled;

			DorriViaApp.root.view.mainCanvas.GetComponent<Canvas>().enabled = false;
			DorriViaApp.root.view.brararioAPPCanvas.GetComponent<Canvas>().enabled = false;

			DorriViaApp.root.shareWrapper.ShareScreenshot(() =>
			{
				DorriViaApp.root.view.mainCanvas.GetComponent<Canvas>().enabled = mainCanvasState;
				DorriViaApp.root.view.brararioAPPCanvas.GetComponent<Canvas>().enabled = trunappCanvasState;
			}, "screenshot");
		}

		private void OnBrararioAPPBackButtonClicked(EventPayload payload)
		{
			// Android-only call through the Unity player's current activity: moveTaskToBack sends
			// the app to the background without finishing it. The using blocks release the Java
			// references.
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				currentActivity.Call<bool>("moveTaskToBack", true);
			}
		}

		private IEnumerator WaitForStart(System.Action callback)
		{
			// Waits for URL handling first, then for Start; both flags only ever move to true.
			yield return new WaitUntil(() => { return urlStartFinished == true; });
			yield return new WaitUntil(() => { return startDone == true; });

			callback.Invoke();
		}
	}
}
