/*
 * Spins the object about its own up axis at 20 degrees per second; the timer resets to one second
 * each time it drops below zero.
 */
using UnityEngine;

namespace cakeslice
{
    public class Rotate : MonoBehaviour
    {
        float timer;
        const float time = 1f;
        void Start()
        {
        }

        void Update()
        {
            transform.Rotate(Vector3.up, Time.deltaTime * 20f);
            
            timer -= Time.deltaTime;

            if (timer < 0)
                timer = time;
        }
    }
}
