/*
 * Base for HTTP sessions built on UnityWebRequest. Subclasses build requests with CreateRequest
 * and the shared header helpers, then Send runs each one as a coroutine. Send boils the outcome
 * down to a Result for a single callback and, on failure, also raises the static requestError hook
 * shared by every session. Each session keeps the Connection whose base URL request paths are
 * appended to.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;


namespace WelriRex
{
    /// <summary>
    /// Receives only the outcome; any typed payload is handled by the richer callback delegates.
    /// </summary>
    public delegate void ResponseCallback(Result result);

    public abstract class Session
    {
        /// <summary>
        /// Static, so one handler is shared by all sessions; it is invoked only for failed
        /// requests, after the per-call callback.
        /// </summary>
        public static RequestError requestError;

        public readonly string CONTENT_TYPE_JSON = "application/json; charset=utf-8";
        public readonly string CONTENT_TYPE_STREAM = "application/octet-stream";
        public readonly string CONTENT_TYPE_JPEG = "image/jpeg";
        public readonly string CONTENT_TYPE_PNG = "image/png";

        public readonly Connection Connection;

        
        public Session(Connection connection)
        {
            Connection = connection;
        }


        /// <summary>
        /// The default timeout is ten seconds; passing 0 means UnityWebRequest applies no timeout,
        /// which the upload methods rely on.
        /// </summary>
        protected static UnityWebRequest CreateRequest(string url, string method, int timeoutInSec = 10)
        {
           return new UnityWebRequest(url, method) { timeout = timeoutInSec };
        }


        protected void ContentType(UnityWebRequest request, string contentType)
        {
            request.SetRequestHeader("Content-Type", contentType);
        }


        /// <summary>
        /// The filename is wrapped in double quotes as given, with no escaping.
        /// </summary>
        protected void ContentDisposition(UnityWebRequest request, string filename)
        {
            request.SetRequestHeader("Content-Disposition", "attachment; filename=" + "\"" + filename + "\"");
        }


        protected void AcceptJson(UnityWebRequest request)
        {
            request.SetRequestHeader("Accept", "application/json");
        }


        /// <summary>
        /// Meant to run as a coroutine. The callback runs exactly once, after the request
        /// completes; the request is disposed after it.
        /// </summary>
        public IEnumerator Send(UnityWebRequest request, ResponseCallback callback)
        {
            yield return request.SendWebRequest();

            // Network failures and HTTP error status codes both land here; the failure Result
            // carries the raw response body as its text.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("HTTP Status Code: " + request.responseCode);
                Debug.Log("HTTP Response Body: " + request.downloadHandler.text);
                Debug.Log("HTTP Error: " + request);
                Result result = new(false, request.downloadHandler.text);
                callback(result);
                requestError?.Invoke(result);
            }
            else
            {
                // A success Result carries an empty message, not the response body.
                Result result = new(true, string.Empty);
                callback(result);
            }
            // Dispose comes after the callback, so code that captured the request can still read
            // its buffers inside the callback.
            request.Dispose();
        }

        public abstract bool HasAuth();

        public delegate void RequestError(Result result);
    }
}
