/*
 * Persists settings and credentials in the Xamarin.Forms Application.Current.Properties
 * dictionary. Most values sit under fixed keys, but per-user tokens are keyed by the user name
 * itself. Every setter adds or overwrites its entry and then calls SavePropertiesAsync to write
 * the dictionary to storage. Getters read the in-memory dictionary and return null (true for
 * alerts) when a key is absent. Tokens are kept as JSON text through JsonUtils, and the Firebase
 * and VoIP setters make their writes on the main thread.
 */
using System;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Configs;
using garbeRex.Shared.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace garbeRex.Patient.Services
{
    public static class AppStore
    {
        /// <summary>
        /// These strings are the stored dictionary keys; renaming one leaves values saved under the
        /// old key unreachable.
        /// </summary>
        private const string TOKEN_KEY = "TOKEN";
        private const string LANGUAGE_KEY = "LANGUAGE_KEY";
        private const string USERNAME_KEY = "USERNAME_KEY";
        private const string VERSION_KEY = "VERSION_KEY";
        private const string FIREBASE_KEY = "FIREBASE_TOKEN";
        private const string APP_INSTALL_KEY = "APP_INSTALL_KEY";
        private const string ALLERTS_KEY = "ALLERTS_KEY";
        private const string VOIP_TOKEN_KEY = "VOIP_TOKEN_KEY";


        /// <summary>
        /// Saves only when the stored version is missing or differs from AppConfig.APP_VERSION, so
        /// a launch with an unchanged version performs no save.
        /// </summary>
        public static async ValueTask StoreAppVersionAsync()
        {
            if (Application.Current.Properties.ContainsKey(VERSION_KEY))
            {
                // Same value as the "appVersion" sent in SendTokensToApi.
                if (Application.Current.Properties[VERSION_KEY] as string != AppConfig.APP_VERSION)
                {
                    Application.Current.Properties[VERSION_KEY] = AppConfig.APP_VERSION;
                    await Application.Current.SavePropertiesAsync();
                }
            }
            else
            {
                Application.Current.Properties.Add(VERSION_KEY, AppConfig.APP_VERSION);
                await Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Returns whatever StoreAppVersionAsync last recorded: null before the first store, and
        /// the previous version if read before storing a newer one.
        /// </summary>
        public static string GetAppVersion()
        {
            if (Application.Current.Properties.ContainsKey(VERSION_KEY))
            {
                return Application.Current.Properties[VERSION_KEY] as string;
            }
            return null;
        }

        /// <summary>
        /// Overwrites any earlier name. A stored null reads back as null, the same as when the key
        /// is absent.
        /// </summary>
        public static Task StoreUsernameAsync(string username)
        {
            if (Application.Current.Properties.ContainsKey(USERNAME_KEY))
            {
                Application.Current.Properties[USERNAME_KEY] = username;
            }
            else
            {
                Application.Current.Properties.Add(USERNAME_KEY, username);
            }
            return Application.Current.SavePropertiesAsync();
        }

        public static string GetUsername()
        {
            if (Application.Current.Properties.ContainsKey(USERNAME_KEY))
            {
                return Application.Current.Properties[USERNAME_KEY] as string;
            }
            return null;
        }

        /// <summary>
        /// Serializes before touching the dictionary, so a serialization failure leaves the earlier
        /// token in place. BasePushManager treats the absence of this entry as having no logged-in
        /// user.
        /// </summary>
        public static async Task StoreTokenAsync(Token token)
        {
            var data = await JsonUtils.SerializeAsync(token);
            if (Application.Current.Properties.ContainsKey(TOKEN_KEY))
            {
                Application.Current.Properties[TOKEN_KEY] = data;
            }
            else
            {
                Application.Current.Properties.Add(TOKEN_KEY, data);
            }
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Uses token.UserName as the dictionary key, so each user keeps a separate entry next to
        /// the fixed keys, which GetTokenForUser reads back by the same name.
        /// </summary>
        public static async Task StoreTokenForUserAsync(Token token)
        {
            var data = await JsonUtils.SerializeAsync(token);
            if (Application.Current.Properties.ContainsKey(token.UserName))
            {
                Application.Current.Properties[token.UserName] = data;
            }
            else
            {
                Application.Current.Properties.Add(token.UserName, data);
            }
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Returns null when nothing was stored; otherwise it parses the JSON written by
        /// StoreTokenAsync.
        /// </summary>
        public static Token GetToken()
        {
            if (Application.Current.Properties.ContainsKey(TOKEN_KEY))
            {
                return JsonUtils.Deserialize<Token>(Application.Current.Properties[TOKEN_KEY] as string);
            }
            return null;
        }

        public static Token GetTokenForUser(string username)
        {
            // A null name returns null before the dictionary is searched.
            if (username == null)
                return null;
            if (Application.Current.Properties.ContainsKey(username))
            {
                return JsonUtils.Deserialize<Token>(Application.Current.Properties[username] as string);
            }
            return null;
        }

        /// <summary>
        /// The write and save run inside BeginInvokeOnMainThread, so callers on any thread can use
        /// it. The returned task completes only after SavePropertiesAsync has finished, through the
        /// TaskCompletionSource.
        /// </summary>
        public static Task StoreFirebaseTokenAsync(string token)
        {
            var tcs = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (Application.Current.Properties.ContainsKey(FIREBASE_KEY))
                {
                    Application.Current.Properties[FIREBASE_KEY] = token;
                }
                else
                {
                    Application.Current.Properties.Add(FIREBASE_KEY, token);
                }
                await Application.Current.SavePropertiesAsync();
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        public static string GetFirebaseToken()
        {
            if (Application.Current.Properties.ContainsKey(FIREBASE_KEY))
            {
                return Application.Current.Properties[FIREBASE_KEY] as string;
            }
            return null;
        }

        public static Task StoreLanguageCodeAsync(string languageCode)
        {
            if (Application.Current.Properties.ContainsKey(LANGUAGE_KEY))
            {
                Application.Current.Properties[LANGUAGE_KEY] = languageCode;
            }
            else
            {
                Application.Current.Properties.Add(LANGUAGE_KEY, languageCode);
            }
            return Application.Current.SavePropertiesAsync();
        }
        public static string GetLanguageCode()
        {
            if (Application.Current.Properties.ContainsKey(LANGUAGE_KEY))
            {
                return Application.Current.Properties[LANGUAGE_KEY] as string;
            }
            return null;
        }
        /// <summary>
        /// Stores only the first id ever given. Later calls are ignored even with a different id,
        /// so the install id stays fixed once saved.
        /// </summary>
        public static async ValueTask StoreAppInstallIdAsync(string appInstallId)
        {
            if (!Application.Current.Properties.ContainsKey(APP_INSTALL_KEY))
            {
                Application.Current.Properties.Add(APP_INSTALL_KEY, appInstallId);
                await Application.Current.SavePropertiesAsync();
            }
        }
        public static string GetAppInstallId()
        {
            if (Application.Current.Properties.ContainsKey(APP_INSTALL_KEY))
            {
                return Application.Current.Properties[APP_INSTALL_KEY] as string;
            }
            return null;
        }

        /// <summary>
        /// Saves the flag as text, "True" or "False", which GetAllertsState converts back.
        /// </summary>
        public static Task StoreAllertsStateAsync(bool enabled)
        {
            if (Application.Current.Properties.ContainsKey(ALLERTS_KEY))
            {
                Application.Current.Properties[ALLERTS_KEY] = enabled.ToString();
            }
            else
            {
                Application.Current.Properties.Add(ALLERTS_KEY, enabled.ToString());
            }
            return Application.Current.SavePropertiesAsync();
        }

        public static bool GetAllertsState()
        {
            //if allerts fields  are not included set allerts to true by default
            if (Application.Current.Properties.ContainsKey(ALLERTS_KEY))
            {
                // Convert.ToBoolean turns a null string, such as a value that is not a string,
                // into false.
                var allertState = Convert.ToBoolean(Application.Current.Properties[ALLERTS_KEY] as string);
                return allertState;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Same main-thread pattern as StoreFirebaseTokenAsync. CrossVoipManager awaits this before
        /// SendTokensToApi reads the token back.
        /// </summary>
        public static Task StoreVoipTokenAsync(string token)
        {
            var tcs = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (Application.Current.Properties.ContainsKey(VOIP_TOKEN_KEY))
                {
                    Application.Current.Properties[VOIP_TOKEN_KEY] = token;
                }
                else
                {
                    Application.Current.Properties.Add(VOIP_TOKEN_KEY, token);
                }
                await Application.Current.SavePropertiesAsync();
                tcs.SetResult(true);
            });
            return tcs.Task;
        }

        /// <summary>
        /// Null until a VoIP token has been stored.
        /// </summary>
        public static string GetVoipToken()
        {
            if (Application.Current.Properties.ContainsKey(VOIP_TOKEN_KEY))
            {
                return Application.Current.Properties[VOIP_TOKEN_KEY] as string;
            }
            return null;
        }
    }
}
