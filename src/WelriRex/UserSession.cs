/*
 * User-authenticated HTTP session. Each Prepare method joins the connection's base URL and a
 * resource path and creates a request with a response buffer. It sets the body and content headers
 * for its method, then adds the bearer token and a JSON Accept header. The returned request is
 * unsent; callers run it through Send. SetToken changes the Authorization value used by requests
 * prepared after the call.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;


namespace WelriRex
{
    public class UserSession : Session
    {
        /// <summary>
        /// Starts empty, so HasAuth is false until SetToken supplies a non-empty value.
        /// </summary>
        private string _token = string.Empty;


        public UserSession(Connection connection) : base(connection) { }


        /// <summary>
        /// Both null and the empty string count as no authorization.
        /// </summary>
        public override bool HasAuth()
        {
            return _token != null && _token != string.Empty;
        }


        public void SetToken(string token)
        {
            _token = token;
        }


        public UnityWebRequest PrepareGet(string resourcePath)
        {
            // Plain concatenation with no separator added, so the slash between base URL and path
            // must come from one of them.
            string url = Connection.BaseUrl + resourcePath;

            UnityWebRequest request = CreateRequest(url, UnityWebRequest.kHttpVerbGET);
            request.downloadHandler = new DownloadHandlerBuffer();
            
            TokenAuthorization(request);
            
            AcceptJson(request);

            return request;
        }


        public UnityWebRequest PreparePost(string resourcePath, string payload)
        {
            string url = Connection.BaseUrl + resourcePath;

            UTF8Encoding encoding = new();
            byte[] bytes = encoding.GetBytes(payload);
            
            UnityWebRequest request = CreateRequest(url, UnityWebRequest.kHttpVerbPOST);
            request.uploadHandler = new UploadHandlerRaw(bytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            // Chunked transfer is off, so the JSON body is sent in one piece with a known length.
            request.chunkedTransfer = false;
            ContentType(request, CONTENT_TYPE_JSON);
            
            TokenAuthorization(request);
            
            AcceptJson(request);

            return request;
        }


        public UnityWebRequest PreparePost(string resourcePath, byte[] bytes, string fileName)
        {
            string url = Connection.BaseUrl + resourcePath;
            
            // Timeout 0 disables the time limit, so large uploads are not cut off after the
            // default ten seconds.
            UnityWebRequest request = CreateRequest(url, UnityWebRequest.kHttpVerbPOST, timeoutInSec: 0);
            request.uploadHandler = new UploadHandlerRaw(bytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            ContentType(request, CONTENT_TYPE_STREAM);
            ContentDisposition(request, fileName);
            
            TokenAuthorization(request);

            AcceptJson(request);

            return request;
        }


        public UnityWebRequest PreparePut(string resourcePath, string payload)
        {
            string url = Connection.BaseUrl + resourcePath;

            UnityWebRequest request = CreateRequest(url, UnityWebRequest.kHttpVerbPUT);

            // An empty payload gets no upload handler, so the PUT goes out with no body but still
            // declares the JSON content type.
            if(!payload.Equals(string.Empty))
            {
                UTF8Encoding encoding = new();
                byte[] bytes = encoding.GetBytes(payload); 
                request.uploadHandler = new UploadHandlerRaw(bytes);
            }
           
            request.downloadHandler = new DownloadHandlerBuffer();
            request.chunkedTransfer = false;
            ContentType(request, CONTENT_TYPE_JSON);
           
            TokenAuthorization(request);
            
            AcceptJson(request);

            return request;
        }


        public UnityWebRequest PreparePut(string resourcePath, byte[] bytes)
        {
            string url = Connection.BaseUrl + resourcePath;

            // Like the binary POST this has no timeout, but the Content-Disposition filename is
            // always "thumb.jpg" whatever the bytes hold.
            UnityWebRequest request = CreateRequest(url, UnityWebRequest.kHttpVerbPUT, timeoutInSec: 0);
            request.uploadHandler = new UploadHandlerRaw(bytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            ContentType(request, CONTENT_TYPE_STREAM);
            ContentDisposition(request, "thumb.jpg");

            TokenAuthorization(request);
            
            AcceptJson(request);

            return request;
        }


        public UnityWebRequest PrepareDelete(string resourcePath)
        {
            string url = Connection.BaseUrl + resourcePath;

            UnityWebRequest request = CreateRequest(url, UnityWebRequest.kHttpVerbDELETE);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.chunkedTransfer = false;

            TokenAuthorization(request);

            AcceptJson(request);

            return request;
        }


        /// <summary>
        /// The header is added even with an empty token, giving the value "Bearer " followed by
        /// nothing.
        /// </summary>
        private void TokenAuthorization(UnityWebRequest request)
        {
            request.SetRequestHeader("Authorization", "Bearer " + _token);
        }


        private static string Base64(string plainText)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }
    }
}
