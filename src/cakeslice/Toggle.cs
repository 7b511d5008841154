/*
 * Pressing K flips whether this object's Outline component is enabled.
 */
using UnityEngine;

namespace cakeslice
{
	public class Toggle : MonoBehaviour {

		
		void Start () {
		
		}
		
		void Update () {
			
			if (Input.GetKeyDown (KeyCode.K)) {
				GetComponent <Outline>().enabled = !GetComponent <Outline>().enabled;
			}
		}
	}
}
