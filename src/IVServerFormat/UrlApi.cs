/*
 * Builds request urls from a base url kept in player prefs, falling back to the default when none
 * is saved.
 */
using UnityEngine;

namespace IVServerFormat
{
    public static class UrlApi
    {
        public const string PrefsServerUrl = "serverurl";
        public const string DefaultServerUrl = "http://localhost:5080/";

        // SingleMgr.I_Server (3) is the local server: its base url is a setting
        public static string GetUrl(string path)
        {
            // Whitespace is trimmed, and exactly one slash joins base and path. A saved base
            // without a trailing slash gains one, and "/mission/clear" loses its leading slash.
            string baseurl = PlayerPrefs.GetString(PrefsServerUrl, DefaultServerUrl).Trim();
            if (!baseurl.EndsWith("/"))
            {
                baseurl = baseurl + "/";
            }
            return baseurl + path.TrimStart('/');
        }
    }
}
