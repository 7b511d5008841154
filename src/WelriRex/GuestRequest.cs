/*
 * Base for requests run on a GuestSession. Execute returns an enumerator and reports through
 * callback T.
 */
using System.Collections;

namespace WelriRex
{
    public abstract class GuestRequest<T>
    {
        public abstract IEnumerator Execute(GuestSession session, T callback);
    }
}
