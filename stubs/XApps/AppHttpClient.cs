// A stand-in for the app maker's framework (mikonboard.shared.xapps), written from its callers in
// src/ZenbeFen: an HTTP client on the app's resource server that sends the signed-in user's access
// token as bearer and JSON (optionally gzip-compressed) bodies, plus the response helpers the app uses.
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace mikonboard.shared.xapps
{
    /// <summary>Where the resource server is and which token to send (implemented by the app).</summary>
    public interface IAppHttpClientConnectionInfo
    {
        string AppHttpClientResourceServerBasicUrl { get; }
        string ActiveUserResourceAccessToken { get; }
    }

    public interface IAppHttpClientFactory
    {
        IAppHttpClient CreateNew();
    }

    public interface IAppHttpClient : IDisposable
    {
        Task<HttpResponseMessage> GetAsync(string uri);
        Task<HttpResponseMessage> PostAsync(string uri);
        Task<HttpResponseMessage> PostAsync<T>(string uri, T body);
        Task<HttpResponseMessage> PostGzipAsync<T>(string uri, T body);
    }

    internal sealed class AppHttpClientFactory : IAppHttpClientFactory
    {
        private readonly IAppHttpClientConnectionInfo _connectionInfo;

        public AppHttpClientFactory(IAppHttpClientConnectionInfo connectionInfo) => _connectionInfo = connectionInfo;

        public IAppHttpClient CreateNew() => new AppHttpClient(_connectionInfo);
    }

    /// <summary>
    /// Server address and token are read for every request, so a client kept for long follows a
    /// change of cluster or a new sign-in.
    /// </summary>
    internal sealed class AppHttpClient : IAppHttpClient
    {
        private readonly IAppHttpClientConnectionInfo _connectionInfo;
        private readonly HttpClient _httpClient = new HttpClient();

        public AppHttpClient(IAppHttpClientConnectionInfo connectionInfo) => _connectionInfo = connectionInfo;

        public Task<HttpResponseMessage> GetAsync(string uri) => SendAsync(HttpMethod.Get, uri, null);

        public Task<HttpResponseMessage> PostAsync(string uri) => SendAsync(HttpMethod.Post, uri, null);

        public Task<HttpResponseMessage> PostAsync<T>(string uri, T body)
            => SendAsync(HttpMethod.Post, uri, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));

        public Task<HttpResponseMessage> PostGzipAsync<T>(string uri, T body)
        {
            var buffer = new MemoryStream();
            using (var gzip = new GZipStream(buffer, CompressionLevel.Optimal, leaveOpen: true))
            using (var writer = new StreamWriter(gzip, new UTF8Encoding(false)))
                JsonSerializer.CreateDefault().Serialize(writer, body);
            var content = new ByteArrayContent(buffer.ToArray());
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
            content.Headers.ContentEncoding.Add("gzip");
            return SendAsync(HttpMethod.Post, uri, content);
        }

        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, HttpContent content)
        {
            var baseUrl = _connectionInfo.AppHttpClientResourceServerBasicUrl;
            var requestUri = string.IsNullOrWhiteSpace(baseUrl)
                ? new Uri(uri, UriKind.RelativeOrAbsolute)
                : new Uri(new Uri(baseUrl.TrimEnd('/') + "/"), uri.TrimStart('/'));
            var request = new HttpRequestMessage(method, requestUri) { Content = content };
            var token = _connectionInfo.ActiveUserResourceAccessToken;
            if (!string.IsNullOrWhiteSpace(token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return _httpClient.SendAsync(request);
        }

        public void Dispose() => _httpClient.Dispose();
    }

    public static class HttpResponseExtensions
    {
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content)
            => JsonConvert.DeserializeObject<T>(await content.ReadAsStringAsync());

        /// <summary>Describes a failed response (status, request, body), logs it as an error and returns the text.</summary>
        public static async Task<string> CheckLogAndReturnErrorMessage(this HttpResponseMessage response)
        {
            var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            var request = response.RequestMessage;
            var message = $"HTTP {(int)response.StatusCode} {response.ReasonPhrase}"
                + (request == null ? "" : $" for {request.Method} {request.RequestUri}")
                + (string.IsNullOrWhiteSpace(body) ? "" : $": {body}");
            XAppsServiceLocator.Log.Error(message);
            return message;
        }
    }
}
