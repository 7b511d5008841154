/*
 * Shows a debug overlay with frame rate and memory figures. The overlay is hidden at start and
 * toggled with F9 through the CanvasGroup alpha. Update counts frames, and once more than
 * updateInterval seconds of real time have passed, it divides the count by the elapsed time. It
 * then rebuilds the text in a reused StringBuilder and writes it to fpsText. Start must run first
 * because it fetches the CanvasGroup and sets the starting time.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;
using TMPro;


namespace DorriVia { 

    public class PerformanceCounter : MonoBehaviour
    {
        CanvasGroup cGroup;
        public TMP_Text fpsText;
        public TMP_Text cpuText;
        public TMP_Text ramText;

        public Color tx_Color = Color.white;

        private StringBuilder tx;

        float lastInterval;

        float frames = 0;

        float updateInterval = 1.0f;
        float framesavtick;
        float framesav;
        private void Start()
        {
            cGroup = GetComponent<CanvasGroup>();
            lastInterval = Time.realtimeSinceStartup;
            frames = 0;
            framesav = 0f;

            tx = new StringBuilder();
            tx.Capacity = 200;

            // This stops the device screen from dimming or sleeping.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            cGroup.alpha = 0;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.F9))
            {
                if (cGroup.alpha > 0)
                    cGroup.alpha = 0;
                else
                    cGroup.alpha = 1;
            }

            ++frames;
            // realtimeSinceStartup ignores Time.timeScale, so the rate stays correct while the
            // game is paused or slowed.
            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > lastInterval + updateInterval)
            {
                // For example, 75 frames over 1.25 seconds gives 75 / 1.25 = 60 fps.
                float fps = frames / (timeNow - lastInterval);
                framesavtick++;
                framesav += fps;


                // Setting Length to zero empties the builder but keeps its allocated capacity.
                tx.Length = 0;
                // The Profiler figures use integer division by 1048576, so they show whole
                // mebibytes rounded down. The GC figure is divided by 1,000,000 as a float and
                // keeps its fraction.
                tx.AppendFormat("Current FPS: {0}\n", fps)
                  .AppendFormat("TotalAllocatedMemory : {0}mb\n" +
                 "TotalReservedMemory : {1}mb\n" +
                 "TotalUnusedReservedMemory : {2}mb\n" +
                 "GC Memory : {3}mb",
                 Profiler.GetTotalAllocatedMemoryLong() / 1048576L,
                 Profiler.GetTotalReservedMemoryLong() / 1048576L,
                 Profiler.GetTotalUnusedReservedMemoryLong() / 1048576L,
                 System.GC.GetTotalMemory(false) / 1000f / 1000f
                    );

                frames = 0;
                lastInterval = timeNow;

                fpsText.text = tx.ToString();
            }
        }
    }
}
