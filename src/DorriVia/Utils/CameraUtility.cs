/*
 * Places a camera rig to frame a model, using the largest of the model's unitySize dimensions. The
 * first overload works on the Camera found under the handle. The second works on a separate target
 * object and applies position and rotation offsets. Both put the camera on the local z axis at
 * that dimension times distance behind the handle.
 */
using UnityEngine;
using DorriVia.OBJ;

namespace DorriVia.Utils
{
	public class CameraUtility
	{
		// Sets the camera position to view the whole model
		public static void LookAtObject(GameObject cameraHandle, GameObject parentObj, ModelInfo modelInfo, float distance = 2.0f)
		{
			GameObject camera = cameraHandle.GetComponentInChildren<Camera>().gameObject;
			camera.transform.localPosition = Vector3.zero;
			camera.transform.localRotation = Quaternion.identity;
			cameraHandle.transform.rotation = Quaternion.identity;

			Vector3 size = modelInfo.unitySize;
			float distanceScale = Mathf.Max(new float[] { size.x, size.y, size.z });

			// For example, a size of (1, 2, 0.5) with distance 2 puts the handle at height 1, and
			// the camera ends up at local z -4 and local y 1.
			cameraHandle.transform.position = new Vector3(0f, size.y / 2, 0f);
			Vector3 pos = camera.transform.localPosition;
			pos[2] = (-distanceScale * distance);

			camera.transform.localPosition = pos;

			cameraHandle.transform.rotation = Quaternion.identity;

			Vector3 pos2 = camera.transform.localPosition;
			pos2[1] = size.y * 0.5f;
			camera.transform.localPosition = pos2;
		}

		// moves the camera to the parent position, so that there is no movement if the camera button is pressed.
		// changes the camera height and distance
		public static void LookAtObject(GameObject cameraHandle, GameObject cameraTarget, GameObject parentObj, ModelInfo modelInfo, Vector3 offsetPosition, Vector3 offsetRotation, bool heightOffset = true, float distance = 2.0f)
		{
			// The target is reset and the handle moves to the model's position, so later offsets
			// start from a known pose.
			cameraTarget.transform.localPosition = Vector3.zero;
			cameraTarget.transform.localRotation = Quaternion.identity;
			cameraHandle.transform.position = parentObj.transform.position;
			cameraHandle.transform.rotation = Quaternion.identity;

			Vector3 size = modelInfo.unitySize;
			float distanceScale = Mathf.Max(new float[] { size.x, size.y, size.z });

			if (heightOffset)
			{
				// When heightOffset is set, the handle's local y goes to half the model height.
				Vector3 handlePos = cameraHandle.transform.localPosition;
				handlePos[1] = size.y / 2;
				cameraHandle.transform.localPosition = handlePos;
			}

			Vector3 pos = cameraTarget.transform.localPosition;
			pos[2] = (-distanceScale * distance);

			cameraTarget.transform.localPosition = pos;
			cameraTarget.transform.localPosition += offsetPosition;

			// The offset rotation is added to the handle's local Euler angles, which are read
			// after its world rotation has been reset.
			Vector3 rot = cameraHandle.transform.localEulerAngles;
			rot += offsetRotation;
			cameraHandle.transform.localRotation = Quaternion.Euler(rot);

			if (heightOffset)
			{
				Vector3 pos2 = cameraTarget.transform.localPosition;
				// This overwrites the y part of offsetPosition and sets the target a quarter of
				// the model height above the handle.
				pos2[1] = size.y * 0.25f;
				cameraTarget.transform.localPosition = pos2;
			}
		}
	}
}
