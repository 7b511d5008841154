/*
 * Eases this transform toward the ARCore camera pose once a floor has been found, moving halfway
 * from its last position and rotation to the current frame pose each frame. Each pose is queued
 * and removed in the same Update, so the lists are empty between frames and nothing moves before a
 * floor exists.
 */
using GoogleARCore;
using System.Collections.Generic;
using UnityEngine;

namespace DorriVia.AR
{
    public class FollowCamera : MonoBehaviour
    {
        private List<Vector3> cameraPositions;
        private List<Quaternion> cameraRotations;
        private Vector3 lastPos;
        private Quaternion lastRot;

        private void Start()
        {
            cameraPositions = new List<Vector3>();
            cameraRotations = new List<Quaternion>();

            lastPos = transform.position;
            lastRot = transform.rotation;
        }

        private void Update()
        {
            if (ARReferences.root.arManager.floorFound)
            {
                cameraPositions.Add(Frame.Pose.position);
                cameraRotations.Add(Frame.Pose.rotation);
            }

            if(cameraPositions.Count > 0)
            {
                // Moving halfway each frame means that, with a still pose, 0.5^n of the starting
                // gap remains after n frames.
                transform.position = Vector3.Lerp(lastPos, cameraPositions[0], 0.5f);
                transform.rotation = Quaternion.Lerp(lastRot, cameraRotations[0], 0.5f);
            }

            if(cameraPositions.Count > 0)
            {
                lastPos = transform.position;
                lastRot = transform.rotation;

                cameraPositions.RemoveAt(0);
                cameraRotations.RemoveAt(0);
            }
        }
    }
}
