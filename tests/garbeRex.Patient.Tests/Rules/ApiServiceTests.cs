/*
 * Checks `ApiService`'s retry rules against two servers. The first is the logged-in phone's
 * backend, whose token tables are edited under `lock(store)` to force an expiry or a refused
 * refresh. The second is a local ASP.NET Core server, whose handler answers from a scripted queue
 * of status codes and records each request's `Authorization` header and body. Request counts after
 * each call show how many attempts the client made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using garbeRex.Patient.Business.Models;
using garbeRex.Patient.Configs;
using garbeRex.Patient.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Xunit;

namespace garbeRex.Patient.Tests.Rules
{
    /// <summary>
    /// ApiService's policies, which every section download and upload goes through: a 401 refreshes
    /// the token once and repeats the call, a 500 is retried twice, an unreachable server reads as 404.
    /// </summary>
    public class ApiServiceTests
    {
        [Fact]
        public async Task Unauthorized_RefreshesTheTokenOnceAndRetries()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.StartLoggedIn();
            var store = phone.Store;
            var old = AppStore.GetToken();
            // Backdating the current access token's expiry by one second keeps its account id, but
            // it makes the next call fail with 401 and forces one refresh.
            lock (store)
                store.AccessTokens[old.AccessToken] = (store.AccessTokens[old.AccessToken].AccountId, DateTime.Now.AddSeconds(-1));

            using (var response = await ApiService.Current.GetPatient())
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var renewed = AppStore.GetToken();
            // The renewed token replaces the old one both as the current token and as the token
            // stored for `Phone.User`. The refresh token that was spent is gone from the server
            // tables.
            Assert.NotEqual(old.AccessToken, renewed.AccessToken);
            Assert.Equal(renewed.AccessToken, AppStore.GetTokenForUser(Phone.User).AccessToken);
            lock (store)
                Assert.False(store.RefreshTokens.ContainsKey(old.RefreshToken));

            // A refresh the server refuses hands the 401 to the caller and keeps the stored token.
            lock (store)
            {
                // With both tables empty, neither the renewed access token nor its refresh token
                // is known. The refresh is refused, and the 401 reaches the caller.
                store.AccessTokens.Clear();
                store.RefreshTokens.Clear();
            }
            using (var response = await ApiService.Current.GetPatient())
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Equal(renewed.AccessToken, AppStore.GetToken().AccessToken);
        }

        [Fact]
        public async Task ServerErrors_AreRetriedTwiceAndAnUnreachableServerReadsAsNotFound()
        {
            if (Isolation.Run(this)) return;
            using var phone = Phone.Start();
            phone.Shown<Views.HelpPage>();
            // The queue scripts the answers in order. The first GET gets 500, 500, 200 (3
            // requests). The upload gets 500, 200 (5 in total). The last GET gets three 500s (8 in
            // total), which is the first try plus two retries before the error is returned.
            var answers = new Queue<int>(new[] { 500, 500, 200, 500, 200, 500, 500, 500 });
            var requests = new List<(string Authorization, string Body)>();
            var server = await StartServer(async context =>
            {
                var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                // The lock keeps the list and the queue, neither of which is thread-safe,
                // consistent when requests are handled on server threads.
                lock (requests)
                {
                    requests.Add((context.Request.Headers.Authorization.ToString(), body));
                    context.Response.StatusCode = answers.Dequeue();
                }
            });
            UseServer(server.Urls.First());
            // A hand-set bearer token; every recorded request, retries included, must carry it.
            ApiService.Current.SetAuthorization(new Token { AccessToken = "T1" });

            using (var response = await ApiService.Current.GetAppointments())
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(3, requests.Count);

            // An upload sends its file again on the retry.
            using (var response = await ApiService.Current.PostDocumentFile(Encoding.ASCII.GetBytes("scan-bytes"), new Document { FileName = "scan.pdf" }))
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(5, requests.Count);
            // `Skip(3)` selects the two upload attempts, and both carry the file bytes in their
            // body.
            Assert.All(requests.Skip(3), r => Assert.Contains("scan-bytes", r.Body));

            using (var response = await ApiService.Current.GetAppointments())
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Equal(8, requests.Count);
            Assert.All(requests, r => Assert.Equal("Bearer T1", r.Authorization));

            await server.StopAsync();
            using (var response = await ApiService.Current.GetAppointments())
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            // With the server stopped, the call is reported as `NotFound`, and no request reaches
            // the handler, so the count stays 8.
            Assert.Equal(8, requests.Count);
        }

        /// <summary>
        /// Points the app at url; the app reads the address once, so this must come before its first call.
        /// </summary>
        static void UseServer(string url)
        {
            // The trailing slash is appended to the URL, and the assertion confirms that
            // `ApiConfig.SERVER_URL` picked the value up.
            Environment.SetEnvironmentVariable("GARBEREX_API_URL", url + "/");
            Assert.Equal(url + "/", ApiConfig.SERVER_URL);
        }

        /// <summary>
        /// A server at a free port of 127.0.0.1 answering every request with the handler.
        /// </summary>
        static async Task<WebApplication> StartServer(RequestDelegate handler)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory,
                Args = new[] { "--hostBuilder:reloadConfigOnChange=false" }
            });
            builder.Logging.ClearProviders();
            // Port 0 lets the operating system choose a free port; the address actually bound is
            // read from `server.Urls` after start.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var app = builder.Build();
            // `app.Run` registers terminal middleware, so the handler answers every path and
            // method.
            app.Run(handler);
            await app.StartAsync();
            return app;
        }
    }
}
