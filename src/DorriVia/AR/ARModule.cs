/*
 * Static entry points that switch AR mode, swap the displayed view object and toggle advanced
 * (occlusion) mode, all running their coroutines on ARReferences.root. Anything that touches the
 * AR cameras or session waits in WaitForARSetup until AR support is reported and the AR camera
 * exists. ShowNewObject replaces the current object. Once AR is ready it starts a floor search,
 * starts the ARCore session and raises "NewObjectLoaded" with the new object, which
 * ARObjectController answers by placing it after a floor appears.
 */
using System;
using System.Collections;
using DorriVia.OBJ;
using UnityEngine;
using UnityEngine.Events;

namespace DorriVia.AR
{
    public class ARModule : MonoBehaviour
    {
        public static ViewObject currentViewObject { get; private set; }
        public static EventManagerDynamic arEventManager => ARReferences.root.arEventManager;

        /// <summary>
        /// One handle per operation; a repeat call stops the pending coroutine, so only the latest
        /// callback of that kind runs.
        /// </summary>
        private static Coroutine showNewObjectRoutine;
        private static Coroutine enableCoroutine;
        private static Coroutine disableCoroutine;

        /// <summary>
        /// Enables the AR mode (object controller and camera)
        /// </summary>
        public static void EnableARMode()
        {
            if (enableCoroutine != null)
                ARReferences.root.StopCoroutine(enableCoroutine);

            enableCoroutine = ARReferences.root.StartCoroutine(WaitForARSetup(() =>
            {
                ARReferences.root.playerController.controllerEnabled = true;
                ARReferences.root.arCamera.enabled = true;
                ARReferences.root.spriteCamera.enabled = true;
            }));
        }

        /// <summary>
        /// Disables the AR mode (object controller and camera)
        /// </summary>
        public static void DisableARMode()
        {
            if (disableCoroutine != null)
                ARReferences.root.StopCoroutine(disableCoroutine);

            disableCoroutine = ARReferences.root.StartCoroutine(WaitForARSetup(() =>
            {
                ARReferences.root.playerController.controllerEnabled = false;
                ARReferences.root.arCamera.enabled = false;
                ARReferences.root.spriteCamera.enabled = false;
            }));
        }

        /// <summary>
        /// Shows a new ViewObject
        /// </summary>
        /// <param name="viewObject">ViewObject to show</param>
        public static void ShowNewObject(ViewObject viewObject)
        {
            // The previous copy is destroyed before the new one is made, so this path keeps one
            // view object at a time.
            if(currentViewObject != null)
                Destroy(currentViewObject.gameObject);

            // Instantiate makes a copy; the copy, not the argument, becomes currentViewObject and
            // is passed on in the event.
            currentViewObject = Instantiate(viewObject);
            currentViewObject.ToggleVisibility(false, false, false);

            if (showNewObjectRoutine != null)
                ARReferences.root.StopCoroutine(showNewObjectRoutine);

            showNewObjectRoutine = ARReferences.root.StartCoroutine(WaitForARSetup(() =>
            {
                // Without forceReset, an existing floor is kept and announced again rather than
                // searched for.
                ARReferences.root.arManager.FindNewFloor();
                ARCoreSetup.StartSession();
                ARReferences.root.arEventManager.Trigger("NewObjectLoaded", currentViewObject);
            }));
        }

        public static void ChangeObjectVisibility(bool hidden)
        {
            if (currentViewObject != null)
                currentViewObject.ToggleVisibility(!hidden);
        }

        /// <summary>
        /// Enables the advanced AR mode (with plane checking)
        /// </summary>
        public static void EnableAdvancedAR()
        {
            ARReferences.root.arManager.EnableOcclusionMode();

            ARReferences.root.arEventManager.Trigger("AdvancedModeToggle", true);
        }

        /// <summary>
        /// Disables the advanced AR mode (without plane checking)
        /// </summary>
        public static void DisableAdvancedAR()
        {
            ARReferences.root.arManager.DisableOcclusionMode();

            ARReferences.root.arEventManager.Trigger("AdvancedModeToggle", false);
        }

        public static void ResetPlanes()
        {
            // Forced, so the floor search restarts even when a floor exists.
            ARReferences.root.arManager.FindNewFloor(true);
        }

        public static IEnumerator WaitForARSetup(Action callback)
        {
            // Both conditions are polled once per frame; if AR support never becomes true, the
            // callback never runs.
            yield return new WaitUntil(() => ARReferences.root.arSetup.arSupport == true);
            yield return new WaitUntil(() => ARReferences.root.arCamera != null);

            callback.Invoke();
        }
    }
}
