/*
 * Listens for "TutorialPopup" events on BasicsApp's uiEventManager and fires the animator trigger
 * named by each event's string payload.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DorriVia { 
    public class TabletAnimationController : MonoBehaviour
    {
        Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();

            BasicsApp.root.uiEventManager.AddListener("TutorialPopup", OnTutorialPopup);
        }

        private void OnTutorialPopup(EventPayload payload)
        {
            animator.SetTrigger(payload.GetPayloadData<string>());
        }
    }
}
