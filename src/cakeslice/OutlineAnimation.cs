/*
 * Pulses the alpha of the OutlineEffect's lineColor0 between 0 and 1 at one unit per second,
 * reversing at each end. Each frame it pushes the new colour to the effect's materials.
 */
using UnityEngine;

namespace cakeslice
{
    public class OutlineAnimation : MonoBehaviour
    {

        bool pingPong;

        void Start()
        {

        }

        void Update()
        {
            Color outlineColor = GetComponent<OutlineEffect>().lineColor0;

            if (pingPong)
            {
                outlineColor.a += Time.deltaTime;

                if (outlineColor.a >= 1f)
                {
                    pingPong = false;
                }
            }
            else
            {
                outlineColor.a -= Time.deltaTime;

                if (outlineColor.a <= 0f)
                {
                    pingPong = true;
                }
            }

            // Clamping cuts off any overshoot past either end, so one full fade out and back takes
            // about two seconds.
            outlineColor.a = Mathf.Clamp01(outlineColor.a);

            GetComponent<OutlineEffect>().lineColor0 = outlineColor;
            GetComponent<OutlineEffect>().UpdateMaterialsPublicProperties();
        }
    }
}
