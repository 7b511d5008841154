/*
 * A ring button that flashes green until its first hit, turns more metallic while touched, and
 * fires buttonHit once all touches lift. RingController's touch raycast calls OnHit to mark it
 * touched. The input controller's allLifted event then invokes buttonHit and resets the button.
 */
using UnityEngine;
using System.Collections;

namespace DorriVia.AR
{
    public class RingButton : MonoBehaviour
    {
        public Renderer _renderer { get; set; }
        public Collider _collider { get; set; }
        public UnityEngine.Events.UnityEvent buttonHit;

        bool touched;
        Material material;
        bool firstHit {get;set;}

        void Awake()
        {
            _renderer = GetComponent<Renderer>();
            _collider = GetComponentInChildren<Collider>();

            // Renderer.material gives this renderer its own material instance, so flashing and
            // metallic changes affect only this button.
            material = _renderer.material;
        }

        void Start()
        {
            ARReferences.root.inputController.allLifted.AddListener (OnAllLifted);
            StartCoroutine(ButtonFlash());
        }

        public void OnHit()
        {
            SetMetallic (0.2f);
            touched = true;
            
            firstHit = true;
        }

        void SetMetallic(float value)
        {
            material.SetFloat("_Metallic", value);
        }

        void OnAllLifted()
        {
            if(touched)
            {
                // A lift with no prior OnHit only resets metallic to 0.
                buttonHit.Invoke();
            }

            SetMetallic (0f);
            touched = false;
        }

        public void ToggleVisibility(bool enabled)
        {
            gameObject.SetActive (enabled);
        }

        IEnumerator ButtonFlash()
        {
            bool flash = true;
            Color originalColor = material.color;

            // firstHit is checked only after a full green-and-original cycle, so a hit mid-cycle
            // still finishes that second.
            while(flash)
            {
                material.color = Color.green;
                yield return new WaitForSeconds(0.5f);

                material.color = originalColor;
                yield return new WaitForSeconds(0.5f);

                if(firstHit)
                {
                    flash = false;
                }
            }
        }
    }
}
