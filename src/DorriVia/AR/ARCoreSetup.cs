/*
 * Keeps one ARCore bridge that survives scene loads and, once a session is started, turns each
 * plane ARCore detects into a copy of the plane preview prefab whose mesh follows the plane. Start
 * announces "ARSupported" through the shared event manager, and StartSession must be called before
 * Update does any work. Each frame, newly found planes get a preview copy. The first child of that
 * copy is stored per plane and reported through planeCreatedEvent. Then every tracked plane's
 * child is reshaped and reported through planeUpdatedEvent.
 */
using System.Collections.Generic;
using GoogleARCore;
using UnityEngine;

namespace DorriVia.AR
{
    public class ARCoreSetup : MonoBehaviour
    {
        /// <summary>
        /// Singleton set by the first instance's Awake; StartSession reaches through it, so it must
        /// be assigned before that call.
        /// </summary>
        public static ARCoreSetup arcore;
        public static event System.Action<GameObject> planeCreatedEvent;
        public static event System.Action<GameObject> planeUpdatedEvent;

        private bool sessionStarted;
        /// <summary>
        /// Reused buffer that Session.GetTrackables fills on each query.
        /// </summary>
        private readonly List<DetectedPlane> planes = new List<DetectedPlane>();
        /// <summary>
        /// Maps each plane to the first child of its preview copy; that child carries the mesh and
        /// is the object passed to both plane events.
        /// </summary>
        private readonly Dictionary<DetectedPlane, GameObject> planeObjects = new Dictionary<DetectedPlane, GameObject>();
        /// <summary>
        /// Reused buffer for the current plane's boundary polygon.
        /// </summary>
        private readonly List<Vector3> boundary = new List<Vector3>();

        private void Awake()
        {
            // A second instance is destroyed at once, so only the first one survives scene loads.
            if (arcore != null)
            {
                DestroyImmediate(gameObject);
                return;
            }

            arcore = this;
            DontDestroyOnLoad(gameObject);
        }

        // Use this for initialization
        void Start()
        {
            Debug.Log("ANDROID_ARCORE");
            ARReferences.root.arEventManager.Trigger("ARSupported");
        }

        /// <summary>
        /// Each frame after StartSession: a new plane gets a copy of the plane preview, and every
        /// tracked plane has its copy brought up to date and reported.
        /// </summary>
        void Update()
        {
            if (!sessionStarted)
                return;

            Session.GetTrackables(planes, TrackableQueryFilter.New);
            foreach (DetectedPlane plane in planes)
            {
                GameObject preview = Instantiate(ARReferences.root.arWrapper.arCorePlanePreview);
                InitPreviewPlane(preview);
                // Stored before the update below, which reads it back from the map.
                planeObjects[plane] = preview.transform.GetChild(0).gameObject;
                UpdatePlane(plane, planeObjects[plane]);
                planeCreatedEvent?.Invoke(planeObjects[plane]);
            }

            Session.GetTrackables(planes, TrackableQueryFilter.All);
            foreach (DetectedPlane plane in planes)
            {
                UpdatePlane(plane, planeObjects[plane]);
                planeUpdatedEvent?.Invoke(planeObjects[plane]);
            }
        }

        /// <summary>
        /// The plane's centre becomes the local position and its boundary, around that centre, the
        /// mesh.
        /// </summary>
        void UpdatePlane(DetectedPlane plane, GameObject planeObject)
        {
            Vector3 center = plane.CenterPose.position;
            plane.GetBoundaryPolygon(boundary);
            planeObject.transform.localPosition = center;

            Mesh mesh = planeObject.GetComponent<MeshFilter>().mesh;
            mesh.Clear();
            // Vertices are made relative to the centre because the object itself is placed at the
            // centre.
            mesh.vertices = boundary.ConvertAll(point => point - center).ToArray();
            var triangles = new List<int>();
            // Fan triangulation from vertex 0: a five-point boundary gives (0,1,2), (0,2,3),
            // (0,3,4), and fewer than three points give no triangles.
            for (int i = 1; i + 1 < boundary.Count; i++)
            {
                triangles.AddRange(new[] { 0, i, i + 1 });
            }
            mesh.triangles = triangles.ToArray();
        }

        public static void StartSession()
        {
            ARReferences.root.arWrapper.TogglePlaneFinding(true);
            arcore.sessionStarted = true;
        }

        public static void InitPreviewPlane(GameObject obj)
        {
            obj.SetActive(true);
        }
    }
}
