/*
 * Exposes one call per server endpoint through Refit, and every call except Login runs inside a
 * shared resilience pipeline. On a 401 the pipeline refreshes the token once and retries. On a 500
 * it retries twice after 300 ms. A failed send becomes a synthetic 404, so to callers a 404 may
 * also mean no connection. The current token lives in _token, and setting or refreshing it
 * rebuilds _httpClient, whose handler inserts the token into authorized requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Business.Models.BtPayment;
using garbeRex.Patient.Configs;
using Polly;
using Polly.Fallback;
using Polly.Retry;
using Polly.Wrap;
using Refit;

namespace garbeRex.Patient.Services
{
    public class ApiService
    {
        /// <summary>
        /// Because of Lazy, the constructor runs once, on the first access of Current, and so does
        /// its read of the stored token.
        /// </summary>
        private static readonly Lazy<ApiService> _lazyApiService = new Lazy<ApiService>(() => new ApiService());

        private const int NUMBER_OF_RETRIES = 2;

        private Token _token;

        private HttpClient _httpClient;

        private AsyncPolicyWrap<HttpResponseMessage> _policy;

        /// <summary>
        /// The models are written for Newtonsoft.Json ([JsonIgnore], [JsonProperty]), so Refit
        /// serialises with it rather than with its System.Text.Json default.
        /// </summary>
        private static readonly RefitSettings _refitSettings = new RefitSettings { ContentSerializer = new NewtonsoftJsonContentSerializer() };

        /// <summary>
        /// Only HTTP 500 is retried; other error statuses go straight back to the caller.
        /// </summary>
        private static readonly HttpStatusCode[] httpStatusCodesWorthRetrying = {
           HttpStatusCode.InternalServerError // 500
        };

        public static ApiService Current
        {
            get
            {
                return _lazyApiService.Value;
            }
        }

        private ApiService()
        {
            _token = AppStore.GetToken();
            CreatePolicy();
            CreateHttpClient();
        }

        private void CreatePolicy()
        {
            // Innermost policy: on a 401 it awaits a refresh and reruns the call once, whatever
            // RefreshToken returned. A second 401 is returned to the caller unchanged.
            AsyncRetryPolicy<HttpResponseMessage> refreshTokenPolicy = Policy
                .HandleResult<HttpResponseMessage>(response => response.StatusCode == HttpStatusCode.Unauthorized)
                .RetryAsync(1, async (outcome, retryCount) =>
                {
                    await RefreshToken().ConfigureAwait(false);
                });

            // Middle policy: each retry after a 500 reruns the inner policy, so every attempt can
            // still trigger its own 401 refresh. Two retries allow up to three attempts and 600 ms
            // of waiting.
            AsyncRetryPolicy<HttpResponseMessage> waitAndRetryPolicy = Policy
                .HandleResult<HttpResponseMessage>(response => httpStatusCodesWorthRetrying.Contains(response.StatusCode))
                .RetryAsync(NUMBER_OF_RETRIES, async (outcome, retryCount) =>
                {
                    await Task.Delay(300).ConfigureAwait(false);
                });

            // Outermost policy: a transport failure anywhere below, even after the retries,
            // becomes a new 404 response instead of an exception. Other exceptions still
            // propagate.
            AsyncFallbackPolicy<HttpResponseMessage> fallbackOnHttpRequestExceptionPolicy = Policy<HttpResponseMessage>
                .Handle<HttpRequestException>()
                // Refit 16 wraps a failed send in ApiRequestException.
                .Or<ApiRequestException>(ex => ex.InnerException is HttpRequestException)
                .FallbackAsync(ct =>
                {
                    return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
                });

            // WrapAsync takes its policies in order from outermost to innermost.
            _policy = Policy.WrapAsync(fallbackOnHttpRequestExceptionPolicy, waitAndRetryPolicy, refreshTokenPolicy);           
        }

        private void CreateHttpClient()
        {
            // The lambda reads the _token field each time a request is sent, not a value captured
            // now, so the handler uses whatever token was last assigned.
            _httpClient = new HttpClient(new AuthenticatedHttpClientHandler(() => Task.FromResult(_token.AccessToken)))
            {
                BaseAddress = new Uri(ApiConfig.SERVER_URL),
                Timeout = TimeSpan.FromSeconds(20)
            };
        }

        private async Task<bool> RefreshToken()
        {
            try
            {
                var pairs = new Dictionary<string, string>
                {
                    { "grant_type", "refresh_token" },
                    { "client_id", "YOUR_CLIENT_ID" },
                    { "refresh_token", _token.RefreshToken },
                    { "client_secret", AppStore.GetAppInstallId() },
                    { "version", AppConfig.APP_VERSION }
                };

                // The refresh uses a standalone Refit client on the base URL instead of
                // _httpClient and _policy, so a 401 here cannot start another refresh. Only a 500
                // is retried, twice, with 500 ms waits.
                var response = await Policy.HandleResult<HttpResponseMessage>(result => httpStatusCodesWorthRetrying.Contains(result.StatusCode))
                 .RetryAsync(NUMBER_OF_RETRIES, async (outcome, retryCount) =>
                 {
                     await Task.Delay(500);
                 }).ExecuteAsync(async () => await RestService.For<IMobileApi>(ApiConfig.SERVER_URL, _refitSettings)
                    .RefreshToken(pairs)).ConfigureAwait(false);

                // On a non-success status the old token stays in place and false is returned.
                if (response.IsSuccessStatusCode)
                {
                    _token = await response.ReadAsAsync<Token>();
                    await Task.WhenAll(AppStore.StoreTokenAsync(_token), AppStore.StoreTokenForUserAsync(_token));
                    // The client is rebuilt after _token is assigned, and the next policy attempt
                    // reads _httpClient afresh, so it sends the new token.
                    CreateHttpClient();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including one from storing the token, is logged and reported as a
                // failed refresh rather than escaping into the retry policy.
                AppCenter.Current.LogException(ex);
                return false;
            }
        }

        public void SetAuthorization(Token token)
        {
            // Works like a successful refresh without saving anything: later calls send this
            // token.
            _token = token;
            CreateHttpClient();
        }

        public Task<HttpResponseMessage> Login(Dictionary<string, string> data)
        {
            // Login bypasses _policy, so a 401 gets no refresh and a failed send throws to the
            // caller with no fallback. Only a 500 is retried, twice, with 500 ms waits.
            return Policy.HandleResult<HttpResponseMessage>(ex => httpStatusCodesWorthRetrying.Contains(ex.StatusCode))
                 .RetryAsync(NUMBER_OF_RETRIES, async (exception, retryCount) =>
                 {
                     await Task.Delay(500);
                 }).ExecuteAsync(async () => await RestService.For<IMobileApi>(ApiConfig.SERVER_URL, _refitSettings).Login(data));
        }

        public Task<HttpResponseMessage> GetAppointments()
        {
            // Here and in every endpoint below, the Refit client is built inside the delegate, so
            // each attempt, including one made after a token refresh, uses the current
            // _httpClient.
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetAppointments());
        }
               
        public Task<HttpResponseMessage> PostAppointment(Appointment appointment)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).PostAppointment(appointment));
        }

        public Task<HttpResponseMessage> GetPhysiciansForAppointment(PhysicianFilter physicianFilter)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetPhysiciansForAppointment(physicianFilter));
        }

        public Task<HttpResponseMessage> GetDocuments()
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetDocuments());
        }

        public Task<HttpResponseMessage> GetDocumentFile(long id)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetDocumentFile(id));
        }

        public async Task<HttpResponseMessage> PostDocumentFile(byte[] fileData, Document document)
        {
            // Declared outside the delegate so that the stream from the final attempt can be
            // disposed once the response is back.
            MemoryStream stream = null;

            var response = await _policy.ExecuteAsync(() =>
            {
                // A fresh stream is opened on every attempt, so a retry after a 401 or 500 sends
                // the file bytes from the start.
                stream = new MemoryStream(fileData);
                var streamPart = new StreamPart(stream, document.FileName);
                return RestService.For<IMobileApi>(_httpClient, _refitSettings).PostDocumentFile(streamPart, document);
            });

            stream.Dispose();

            return response;
        }

        public Task<HttpResponseMessage> GetMessages()
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetMessages());
        }

        public Task<HttpResponseMessage> PostMessage(Message message)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).PostMessage(message));
        }

        public Task<HttpResponseMessage> GetInvestigations()
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetInvestigations());
        }

        public Task<HttpResponseMessage> GetPhysiciansForMessage()
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetPhysiciansForMessage());
        }

        public Task<HttpResponseMessage> GetPrescriptions()
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetPrescriptions());
        }

        public Task<HttpResponseMessage> GetPrescriptionFile(long id)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetPrescriptionFile(id));
        }

        public Task<HttpResponseMessage> PostPushTokens(Dictionary<string, string> data)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).PostPushTokens(data));
        }

        public Task<HttpResponseMessage> GetPatient()
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetPatient());
        }

        public Task<HttpResponseMessage> PostPatient(Business.Models.Patient patient)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).PostPatient(patient));
        }

        public Task<HttpResponseMessage> PostPassword(Dictionary<string, string> data)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).PostPassword(data));
        }

        public Task<HttpResponseMessage> PostBtPaymentRequest(PaymentRequest payment)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).PostBtPaymentRequest(payment));
        }

        public Task<HttpResponseMessage> GetBtPaymentOrderStatus(string orderId)
        {
            return _policy.ExecuteAsync(() => RestService.For<IMobileApi>(_httpClient, _refitSettings).GetBtPaymentOrderStatus(orderId));
        }
    }
}
