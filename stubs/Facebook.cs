// Facebook SDK stand-in: the sign-in service is not rebuilt. FB answers at once as a logged-in
// user would; every call is logged. Json (MiniJSON) really parses, handing on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Facebook;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>JSON text to Dictionary, List, string, long, double, bool or null.</summary>
        public static object Deserialize(string json)
        {
            // Null or malformed input throws here from JsonDocument.Parse, whereas MiniJSON's
            // Deserialize returns null.
            using (var document = JsonDocument.Parse(json))
            {
                return Convert(document.RootElement);
            }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object) l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);

public delegate void FacebookDelegate(FBResult result);

public class FBResult : IDisposable
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }

    public void Dispose()
    {
    }
}

public static class FB
{
    public static bool IsLoggedIn { get; private set; }
    public static string AccessToken { get; private set; }

    /// <summary>The last score posted to /me/scores.</summary>
    public static int PostedScore { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        Debug.Log("FB.Init");
        // Calls back at once on the caller's thread and ignores onHideUnity and authResponse. The
        // real SDK calls back once initialization finishes.
        onInitComplete();
    }

    public static void PublishInstall(FacebookDelegate callback = null)
    {
        Debug.Log("FB.PublishInstall");
        if (callback != null) callback(new FBResult("true"));
    }

    public static void Login(string scope, FacebookDelegate callback = null)
    {
        Debug.Log("FB.Login " + scope);
        // Logs in at once with no dialog, grants whatever scope is asked and makes a fresh random
        // token. The real SDK asks the user, who may cancel or refuse.
        IsLoggedIn = true;
        AccessToken = Guid.NewGuid().ToString("N");
        if (callback != null) callback(new FBResult("{\"access_token\":\"" + AccessToken + "\"}"));
    }

    public static void Logout()
    {
        Debug.Log("FB.Logout");
        IsLoggedIn = false;
        AccessToken = null;
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Debug.Log("FB.API " + method + " " + query + (formData == null ? "" : " " + string.Join("&", formData.Select(p => p.Key + "=" + p.Value))));
        FBResult result;
        if (!IsLoggedIn)
            result = new FBResult("", "not logged in");
        else if (method == HttpMethod.GET && query.StartsWith("/me?fields=first_name"))
            result = new FBResult(JsonSerializer.Serialize(new Dictionary<string, string>
            {
                { "first_name", Environment.GetEnvironmentVariable("FACEBOOK_FIRST_NAME") ?? "Alex" },
                { "id", "1" }
            }));
        else if (method == HttpMethod.POST && query == "/me/scores" && formData != null && formData.ContainsKey("score"))
        {
            PostedScore = int.Parse(formData["score"]);
            result = new FBResult("true");
        }
        else
            result = new FBResult("", "unsupported request");
        if (callback != null) callback(result);
    }
}
