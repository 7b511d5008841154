/*
 * Helpers that read parts of a URL string. GetURLFromPage returns an empty string.
 */
using UnityEngine;

namespace DorriVia.Utils
{
    public class WebUtility : MonoBehaviour
    {
        public static string GetURLFromPage() {

            return string.Empty;
        }

        /// <summary>
        /// Returns the path segment that follows the one after "/run/". For example,
        /// "host/run/acme/42?x=1" gives temp "acme/42?x=1" and cuts at the '?', giving "42". The
        /// result is empty when no slash follows the first segment.
        /// </summary>
        public static string ParseCustomerFromURL(string url)
        {
            if (url.Length > 0)
            {
                var token = "/run/";
                var loc = url.IndexOf(token, System.StringComparison.InvariantCultureIgnoreCase);
                if (loc >= 0)
                {
                    loc += token.Length;
                    var temp = url.Substring(loc);
                    var next_slash = temp.IndexOf('/');
                    var cut_off = temp.IndexOfAny(new[] { '/', '?' }, next_slash + 1);
                    if (cut_off <= 0)
                        cut_off = temp.Length;
                    string name, messageId;
                    if (next_slash > 0)
                    {
                        name = temp.Substring(0, next_slash);
                        messageId = temp.Substring(next_slash, cut_off - next_slash).Replace("/", "");
                    }
                    else
                    {
                        name = temp;
                        messageId = "";
                    }

                    return messageId;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the text between the first and second '?' is searched. It returns the part after
        /// '=' from the first pair whose text contains paramName. For example, "a?x=1&amp;y=2" with
        /// "y" gives "2".
        /// </summary>
        public static string GetParameterWithName(string url, string paramName)
        {
            var token = '?';

            string[] loadedParams = url.Split(token);
            if (loadedParams.Length > 1)
            {
                loadedParams = loadedParams[1].Split('&');

                for (int i = 0; i < loadedParams.Length; i++)
                {
                    if (loadedParams[i].Contains(paramName))
                    {
                        return loadedParams[i].Substring(loadedParams[i].IndexOf('=') + 1);
                    }
                }
            }

            return string.Empty;
        }

    }
}
