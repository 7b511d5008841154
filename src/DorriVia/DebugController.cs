/*
 * MonoBehaviour that keeps an inspector-set GameObject in vo; Start does nothing.
 */
using DorriVia.Utils;
using UnityEngine;
using UnityEngine.UI;
using WelriRex.Requests;
using WelriRex;

namespace DorriVia
{
    public class DebugController : MonoBehaviour
    {
        public GameObject vo;
        
        void Start()
        {
        }
    }
}
