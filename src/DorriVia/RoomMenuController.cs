/*
 * Declares an empty component with no fields or methods.
 */
using DorriVia.AR;
using DorriVia.OBJ;
using UnityEngine;

namespace DorriVia
{
	public class RoomMenuController : MonoBehaviour
	{
	}
}
