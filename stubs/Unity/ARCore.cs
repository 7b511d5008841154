// Stand-in for Google ARCore for Unity (GoogleARCore) and UnityEngine.Pose: a device that says SupportedInstalled, with planes, pose and light estimate kept in internal statics.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public static Pose identity => new Pose(Vector3.zero, Quaternion.identity);
    }
}

namespace GoogleARCore
{
    public enum ApkAvailabilityStatus
    {
        UnknownError, UnknownChecking, UnknownTimedOut, UnsupportedDeviceNotCapable,
        SupportedNotInstalled, SupportedApkTooOld, SupportedInstalled
    }

    public enum DetectedPlaneFindingMode { Disabled, Horizontal }
    public enum TrackingState { Tracking, Paused, Stopped }
    public enum TrackableQueryFilter { All, New }
    public enum DetectedPlaneType { HorizontalUpwardFacing, HorizontalDownwardFacing, Vertical }
    public enum LightEstimateState { NotValid, Valid }

    public class AsyncTask<T>
    {
        public bool IsComplete { get; internal set; }
        public T Result { get; internal set; }
        internal AsyncTask(T result) { Result = result; IsComplete = true; }
        public CustomYieldInstruction WaitForCompletion() => new WaitUntil(() => IsComplete);
    }

    public static class Session
    {
        internal static ApkAvailabilityStatus apkStatus = ApkAvailabilityStatus.SupportedInstalled;
        internal static readonly List<DetectedPlane> planes = new List<DetectedPlane>();
        internal static ARCoreSession running;

        public static AsyncTask<ApkAvailabilityStatus> CheckApkAvailability() => new AsyncTask<ApkAvailabilityStatus>(apkStatus);

        public static void RequestApkInstallation(bool userRequested) => Debug.Log("ARCore: installation requested");

        // Lists the planes while a session runs with plane finding on; New gives those not listed before.
        public static void GetTrackables<T>(List<T> trackables, TrackableQueryFilter filter = TrackableQueryFilter.All) where T : DetectedPlane
        {
            trackables.Clear();
            if (running == null || running.SessionConfig == null || running.SessionConfig.PlaneFindingMode == DetectedPlaneFindingMode.Disabled) return;
            foreach (DetectedPlane plane in planes)
            {
                if (filter == TrackableQueryFilter.New && plane.listed) continue;
                plane.listed = true;
                if (plane is T t) trackables.Add(t);
            }
        }
    }

    public class ARCoreSessionConfig : ScriptableObject
    {
        public DetectedPlaneFindingMode PlaneFindingMode = DetectedPlaneFindingMode.Horizontal;
    }

    public class ARCoreSession : MonoBehaviour
    {
        public ARCoreSessionConfig SessionConfig = ScriptableObject.CreateInstance<ARCoreSessionConfig>();

        public void OnEnable() { Session.running = this; }
        public void OnDisable() { if (Session.running == this) Session.running = null; }
    }

    public class DetectedPlane
    {
        internal bool listed;
        internal List<Vector3> boundary = new List<Vector3>();
        public Pose CenterPose { get; internal set; } = Pose.identity;
        public TrackingState TrackingState { get; internal set; } = TrackingState.Tracking;
        public DetectedPlane SubsumedBy { get; internal set; }
        public DetectedPlaneType PlaneType { get; internal set; } = DetectedPlaneType.HorizontalUpwardFacing;

        public void GetBoundaryPolygon(List<Vector3> boundaryPoints)
        {
            boundaryPoints.Clear();
            boundaryPoints.AddRange(boundary);
        }
    }

    public struct LightEstimate
    {
        public LightEstimateState State { get; internal set; }
        public float PixelIntensity { get; internal set; }
    }

    public static class Frame
    {
        internal static Pose pose = Pose.identity;
        internal static float lightIntensity = 1f;

        public static Pose Pose => pose;
        public static LightEstimate LightEstimate => new LightEstimate { State = LightEstimateState.Valid, PixelIntensity = lightIntensity };
    }
}
