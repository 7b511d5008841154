// Stand-in for Google ARCore for Unity (GoogleARCore) and UnityEngine.Pose: a device that says SupportedInstalled (an install request installs it), with the planes, pose and light estimate that the console reports.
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

    public enum ApkInstallationStatus { Success }

    public enum DetectedPlaneFindingMode { Disabled, Horizontal }
    public enum TrackableQueryFilter { All, New }

    public class AsyncTask<T>
    {
        public T Result { get; }
        internal AsyncTask(T result) { Result = result; }
        public CustomYieldInstruction WaitForCompletion() => new WaitUntil(() => true);
    }

    public static class Session
    {
        internal static ApkAvailabilityStatus apkStatus = ApkAvailabilityStatus.SupportedInstalled;
        internal static readonly List<DetectedPlane> planes = new List<DetectedPlane>();
        internal static ARCoreSession running;

        public static AsyncTask<ApkAvailabilityStatus> CheckApkAvailability() => new AsyncTask<ApkAvailabilityStatus>(apkStatus);

        // The user accepts: ARCore is installed, and the next check says so.
        public static AsyncTask<ApkInstallationStatus> RequestApkInstallation(bool userRequested)
        {
            Debug.Log("ARCore: installation requested");
            apkStatus = ApkAvailabilityStatus.SupportedInstalled;
            return new AsyncTask<ApkInstallationStatus>(ApkInstallationStatus.Success);
        }

        // Lists the planes while a session runs with plane finding on; New gives those not listed before.
        public static void GetTrackables<T>(List<T> trackables, TrackableQueryFilter filter = TrackableQueryFilter.All) where T : DetectedPlane
        {
            trackables.Clear();
            if (running == null || running.SessionConfig.PlaneFindingMode == DetectedPlaneFindingMode.Disabled) return;
            foreach (DetectedPlane plane in planes)
            {
                if (filter == TrackableQueryFilter.New && plane.listed) continue;
                plane.listed = true;
                trackables.Add((T)plane);
            }
        }
    }

    public class ARCoreSessionConfig : ScriptableObject
    {
        public DetectedPlaneFindingMode PlaneFindingMode = DetectedPlaneFindingMode.Horizontal;
    }

    // Runs the session while enabled; the cameras under it follow Frame.Pose, as ARCore's tracked pose driver does.
    public class ARCoreSession : MonoBehaviour
    {
        public ARCoreSessionConfig SessionConfig = ScriptableObject.CreateInstance<ARCoreSessionConfig>();

        public void OnEnable() { Session.running = this; }
        public void OnDisable() { if (Session.running == this) Session.running = null; }

        void Update()
        {
            foreach (Camera camera in GetComponentsInChildren<Camera>())
            {
                camera.transform.localPosition = Frame.pose.position;
                camera.transform.localRotation = Frame.pose.rotation;
            }
        }
    }

    // A horizontal plane: its centre and its boundary, world-space points around it.
    public class DetectedPlane
    {
        internal bool listed;
        internal readonly List<Vector3> boundary = new List<Vector3>();
        public Pose CenterPose { get; internal set; } = Pose.identity;

        public void GetBoundaryPolygon(List<Vector3> boundaryPoints)
        {
            boundaryPoints.Clear();
            boundaryPoints.AddRange(boundary);
        }
    }

    public struct LightEstimate
    {
        public float PixelIntensity { get; internal set; }
    }

    public static class Frame
    {
        internal static Pose pose = Pose.identity;
        // A lit room by default (the app warns below 250).
        internal static float lightIntensity = 1000f;

        public static Pose Pose => pose;
        public static LightEstimate LightEstimate => new LightEstimate { PixelIntensity = lightIntensity };
    }
}

namespace StandIn
{
    // The console's AR sensors: planes that ARCore reports, the phone's pose and the light estimate.
    internal static class ArDevice
    {
        static readonly Dictionary<string, GoogleARCore.DetectedPlane> byId = new Dictionary<string, GoogleARCore.DetectedPlane>();

        // A horizontal square plane of SIZE metres around the centre; the same id updates that plane.
        internal static void Plane(string id, Vector3 center, float size)
        {
            if (!byId.TryGetValue(id, out GoogleARCore.DetectedPlane plane))
            {
                byId[id] = plane = new GoogleARCore.DetectedPlane();
                GoogleARCore.Session.planes.Add(plane);
            }
            float h = size / 2f;
            plane.CenterPose = new UnityEngine.Pose(center, Quaternion.identity);
            plane.boundary.Clear();
            plane.boundary.AddRange(new[] { center + new Vector3(-h, 0f, -h), center + new Vector3(-h, 0f, h), center + new Vector3(h, 0f, h), center + new Vector3(h, 0f, -h) });
        }

        // The phone's pose: position, then pitch (down is positive) and yaw in degrees.
        internal static void Pose(Vector3 position, float pitch, float yaw) =>
            GoogleARCore.Frame.pose = new UnityEngine.Pose(position, Quaternion.Euler(pitch, yaw, 0f));

        internal static void Light(float intensity) => GoogleARCore.Frame.lightIntensity = intensity;

        // A fresh device (on quit): no planes, pose at the origin, a lit room, ARCore installed.
        internal static void Reset()
        {
            byId.Clear();
            GoogleARCore.Session.planes.Clear();
            GoogleARCore.Session.running = null;
            GoogleARCore.Session.apkStatus = GoogleARCore.ApkAvailabilityStatus.SupportedInstalled;
            GoogleARCore.Frame.pose = UnityEngine.Pose.identity;
            GoogleARCore.Frame.lightIntensity = 1000f;
        }
    }
}
