/*
 * Unity component with a public StartChat method that performs no work.
 */
using UnityEngine;

namespace DorriVia.Chat
{
    public class MatrixChat : MonoBehaviour
    {
        public void StartChat()
        {

        }
    }
}
