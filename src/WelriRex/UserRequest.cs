/*
 * Base for requests run on a UserSession. Execute returns an enumerator and reports through
 * callback T.
 */
using System.Collections;
using UnityEngine;

namespace WelriRex
{
    public abstract class UserRequest<T>
    {
        public abstract IEnumerator Execute(UserSession session, T callback);
    }
}
