/*
 * Ties Unity's shadow distance to the current view. Each frame, once a camera and a model are set,
 * the shadow distance becomes the camera-to-model distance plus twice the model's largest
 * dimension. SetupQualityController switches the target and, when given null, waits for ARModule's
 * current object. Shift plus the up or down arrow steps the quality level.
 */
using System.Collections;
using System.Collections.Generic;
using DorriVia.AR;
using DorriVia.OBJ;
using UnityEngine;

namespace DorriVia
{
	public class QualityController : MonoBehaviour
	{
		[HideInInspector] public Camera currentCamera;
		[HideInInspector] public ViewObject viewObject;
		/// <summary>
		/// Twice the largest unitySize axis of the model; 2.0 until the first setup.
		/// </summary>
		private float shadowOffset = 2.0f;

		private Coroutine waitingRoutine;

		void Start()
		{
			StartCoroutine(ShadowDistanceUpdate());
		}

		public void SetupQualityController(Camera currentCamera, ViewObject viewObject)
		{
			// A newer setup cancels a pending wait, so a stale AR target cannot override it.
			if (waitingRoutine != null)
			{
				StopCoroutine(waitingRoutine);
			}
			if (viewObject == null)
			{
				// A null view object is the AR copy not made yet: waits for ARModule's current one.
				waitingRoutine = StartCoroutine(WaitForNotNull(() => ARModule.currentViewObject, () =>
				{
					viewObject = ARModule.currentViewObject;
					this.currentCamera = currentCamera;
					this.viewObject = viewObject;
					// Example: unitySize (1, 3, 0.5) gives a maximum of 3 and an offset of 6; with
					// the camera 4 units away the loop sets shadowDistance to 10.
					shadowOffset = Mathf.Max(viewObject.modelInfo.unitySize.x, viewObject.modelInfo.unitySize.y, viewObject.modelInfo.unitySize.z) * 2.0f;
				}));
			}
			else
			{
				this.currentCamera = currentCamera;
				this.viewObject = viewObject;
				shadowOffset = Mathf.Max(viewObject.modelInfo.unitySize.x, viewObject.modelInfo.unitySize.y, viewObject.modelInfo.unitySize.z) * 2.0f;
			}
		}

		private void UpdateShadowDistance(EventPayload payload)
		{
			ExhibitItemController exhibitItemController = payload.GetPayloadData<ExhibitItemController>();
			if (exhibitItemController != null)
			{
				Vector3 unitSize = exhibitItemController.viewObject.modelInfo.unitySize;
				float objectSize = Mathf.Max(unitSize.x, unitSize.y, unitSize.z);
				// Example: a largest size of 2 gives a shadow distance of 20.
				QualitySettings.shadowDistance = Mathf.Abs(-objectSize * 10);
			}
		}

		private IEnumerator ShadowDistanceUpdate()
		{
			bool updating = true;
			// Runs for the component's lifetime and reads the fields fresh each frame, so a new
			// setup takes effect on the next frame.
			while (updating)
			{
				if (currentCamera != null && viewObject != null)
				{
					QualitySettings.shadowDistance = Vector3.Distance(currentCamera.transform.position, viewObject.transform.position) + shadowOffset;
				}
				yield return null;
			}
		}

		private IEnumerator WaitForNotNull(System.Func<Object> obj, System.Action callback)
		{
			yield return new WaitUntil(() =>
			{
				// Object here is UnityEngine.Object, whose != null also treats a destroyed object
				// as null.
				return obj() != null;
			});

			callback.Invoke();
		}

		private void CheckFPS(){
			
		}

		private void Update()
		{
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.DownArrow))
			{
				QualitySettings.DecreaseLevel();
			}
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.UpArrow))
			{
				QualitySettings.IncreaseLevel();
			}
		}
	}
}
