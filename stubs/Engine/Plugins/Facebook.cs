// Stand-in for the Facebook sign-in SDK (Facebook.Unity): it signs in the local user, with an id
// and names made from the setting FACEBOOK_USER ("First Last"), else the machine's user name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public delegate void InitDelegate();

    public enum HttpMethod
    {
        GET,
        POST
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public AccessToken AccessToken { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Init sets IsInitialized and calls back at once without reading any app settings, whereas
        /// the real SDK initializes against the configured app.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// The permissions are ignored and no dialog appears, so a login is never cancelled.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (!IsInitialized)
            {
                callback?.Invoke(new Result { Error = "FB is not initialized" });
                return;
            }
            string[] names = UserName();
            string id = UserId(names);
            AccessToken.CurrentAccessToken = new AccessToken { UserId = id, TokenString = "local-" + id };
            callback?.Invoke(new Result { AccessToken = AccessToken.CurrentAccessToken, ResultDictionary = new Dictionary<string, object> { { "user_id", id } } });
        }

        /// <summary>Answers "me" queries with the signed-in user's profile.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            if (!IsLoggedIn)
            {
                callback?.Invoke(new Result { Error = "Not logged in" });
                return;
            }
            // Neither query nor method is read: every call gets this same profile, with empty
            // email and picture, and no Graph API request is made.
            string[] names = UserName();
            callback?.Invoke(new Result
            {
                ResultDictionary = new Dictionary<string, object>
                {
                    { "id", AccessToken.CurrentAccessToken.UserId },
                    { "first_name", names[0] },
                    { "last_name", names[1] },
                    { "name", (names[0] + " " + names[1]).Trim() },
                    { "email", "" },
                    { "picture", "" }
                }
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        private static string[] UserName()
        {
            string name = Environment.GetEnvironmentVariable("FACEBOOK_USER");
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Environment.UserName;
            }
            string[] parts = name.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            return new[] { parts.FirstOrDefault() ?? "", parts.Length > 1 ? parts[1] : "" };
        }

        private static string UserId(string[] names)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(string.Join(" ", names)));
            return BitConverter.ToUInt64(hash, 0).ToString();
        }
    }
}
