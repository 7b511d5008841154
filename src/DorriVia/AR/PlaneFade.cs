/*
 * Fades a plane visualizer's tint and grid alpha out after a four-second hold, restarting whenever
 * a "PlaneUpdate" event concerns a plane under the same root. Listening starts and stops only
 * through AddListener and RemoveListener. Once the hold has ended, updates no longer restart the
 * fade, and only StartFade(true) does.
 */
using System.Collections;
using UnityEngine;

namespace DorriVia.AR
{
    public class PlaneFade : MonoBehaviour
    {
        public Renderer planeVisualizer;
        private float startAlpha = 1f;

        private bool forceFade;

        public void AddListener()
        {
            ARReferences.root.arEventManager.AddListener("PlaneUpdate", OnPlaneUpdate);
        }

        public void RemoveListener()
        {
            ARReferences.root.arEventManager.RemoveListener("PlaneUpdate", OnPlaneUpdate);
        }

        private void OnPlaneUpdate(EventPayload payload)
        {
            GameObject touchedPlane = payload.GetPayloadData<GameObject>();

            if (touchedPlane.transform.root.Equals(transform.root))
            {
                StartFade();
            }
        }

        public void StartFade(bool force = false)
        {
            // Clears the hold-ended flag so the fade can start over.
            if (force)
                forceFade = false;

            if (!forceFade)
            {
                StopAllCoroutines();
                StartCoroutine(Fade());
            }
        }

        private IEnumerator Fade()
        {
            float alpha = startAlpha;
            planeVisualizer.material.SetColor("_TintColor", new Color(1, 1, 1, alpha));
            planeVisualizer.material.SetColor("_GridColor", new Color(1, 1, 1, alpha));

            yield return new WaitForSeconds(4f);

            forceFade = true;

            while (alpha > 0f)
            {
                // At 0.35 per second, the fade from 1 to 0 lasts about 2.9 s.
                alpha -= 0.35f * Time.deltaTime;
                planeVisualizer.material.SetColor("_TintColor", new Color(1, 1, 1, alpha));
                planeVisualizer.material.SetColor("_GridColor", new Color(1, 1, 1, alpha));
                yield return null;
            }
        }
    }
}
