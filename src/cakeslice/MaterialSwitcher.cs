/*
 * Pressing M puts target into material slot index; materials returns a copy, so the array is
 * edited and assigned back.
 */
using UnityEngine;

namespace cakeslice
{
	public class MaterialSwitcher : MonoBehaviour {
		
		public Material target;
		public int index;
		
		public void Update () {
			
			if (Input.GetKeyDown (KeyCode.M)) {
                Material [] newMaterials = GetComponent <Renderer>().materials;
				newMaterials[index] = target;
                GetComponent <Renderer>().materials = newMaterials;
			}
		}
	}
}
