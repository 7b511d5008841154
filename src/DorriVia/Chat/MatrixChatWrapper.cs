/*
 * Declares a serializable two-string record for a user id and access token, plus a memberless
 * Unity component.
 */
using System;
using UnityEngine;

namespace DorriVia.Chat
{
    /// <summary>
    /// Serializable lets Unity's serializer read and write the public string fields.
    /// </summary>
    [Serializable]
    internal class SynapseResponse
    {
        public string user_id;
        public string access_token;
    }
    public class MatrixChatWrapper : MonoBehaviour
    {

    }
}
