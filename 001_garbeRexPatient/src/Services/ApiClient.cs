/*
 * Provides one shared HttpClient with a 20-second timeout and the configured server as its base
 * address, plus helpers around it. Callers either set the bearer header from a token or refresh
 * it. A refresh posts the stored refresh token to the token endpoint, saves the new token, swaps
 * the default Authorization header and publishes the token on App.Token. AttemptAndRetry is a
 * separate wrapper that reruns any async call after failures, with growing delays.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Configs;
using garbeRex.Shared.Utils;
using Polly;

namespace garbeRex.Patient.Services
{
    public sealed class ApiClient : HttpClient
    {
        /// <summary>
        /// Lazy defers building the client until Current is first read, and by default builds it
        /// only once even if several threads race.
        /// </summary>
        static readonly Lazy<ApiClient> _implementationHolder = new Lazy<ApiClient>(() => new ApiClient
        {
            Timeout = TimeSpan.FromSeconds(20),
            BaseAddress = new Uri(ApiConfig.SERVER_URL)
        });

        public static ApiClient Current
        {
            get
            {
                return _implementationHolder.Value;
            }
        }

        public static Task<T> AttemptAndRetry<T>(Func<Task<T>> action, int numRetries = 2)
        {
            // Delays grow as powers of four: 4 seconds after the first failure and 16 after the
            // second. With the default two retries the action runs at most three times, and the
            // last exception propagates.
            TimeSpan pollyRetryAttempt(int attemptNumber) => TimeSpan.FromSeconds(Math.Pow(4, attemptNumber));
            return Policy.Handle<Exception>().WaitAndRetryAsync(numRetries, pollyRetryAttempt).ExecuteAsync(action);
        }

        public void SetAuthorization(Token token)
        {
            DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken);
        }

        public async Task<bool> RefreshAuthorizationTokenAsync()
        {
            var storedToken = AppStore.GetToken();

            var content = new FormUrlEncodedContent(new[]
                {
                  new KeyValuePair<string, string>("grant_type", "refresh_token"),
                  new KeyValuePair<string, string>("client_id", "YOUR_CLIENT_ID"),
                  new KeyValuePair<string, string>("refresh_token", storedToken.RefreshToken),
                  new KeyValuePair<string, string>("client_secret", AppStore.GetAppInstallId()),
                  new KeyValuePair<string, string>("version", AppConfig.APP_VERSION)
                });

            // The URL is absolute, so BaseAddress plays no part here, but any Authorization header
            // already set on the client is still sent.
            using (var response = await PostAsync(ApiConfig.SERVER_URL + "token", content))
            {
                if (response.IsSuccessStatusCode)
                {
                    var newToken = await JsonUtils.DeserializeAsync<Token>(await response.Content.ReadAsStringAsync());
                    // Both stores are written concurrently, and the header and App.Token change
                    // only after both writes finish.
                    await Task.WhenAll(AppStore.StoreTokenAsync(newToken), AppStore.StoreTokenForUserAsync(newToken));
                    DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(newToken.TokenType, newToken.AccessToken);
                    App.Token = newToken;
                    return true;
                }
                else
                {
                    AppCenter.Current.LogException(new Exception($"{response.StatusCode} {response.ReasonPhrase}") { Source = "RefreshAuthorizationTokenAsync" });
                    return false;
                }
            }
        }
    }
}
