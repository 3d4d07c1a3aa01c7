// Stand-in for modernhttpclient's NativeMessageHandler (the package is not served): it sends with
// .NET's own handler. When LANBEVIK_SERVIDOR is set (e.g. http://127.0.0.1:5080) every request goes
// to that server instead of the URL's scheme and host, keeping path and query as written.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var servidor = Environment.GetEnvironmentVariable("LANBEVIK_SERVIDOR");
            if (!string.IsNullOrWhiteSpace(servidor))
                request.RequestUri = new Uri(servidor.TrimEnd('/') + request.RequestUri.PathAndQuery);

            return base.SendAsync(request, cancellationToken);
        }
    }
}
