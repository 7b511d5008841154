using UnityEngine;

namespace DorriVia.Helper
{
    public class RotateObject : MonoBehaviour
    {
        public float turnSpeed = 40f;

        // Update is called once per frame
        void Update()
        {
            // Turns about the Y axis at turnSpeed degrees per second; the minus sign makes it spin
            // the opposite way.
            gameObject.transform.Rotate(0, -turnSpeed * Time.deltaTime, 0);
        }
    }
}
