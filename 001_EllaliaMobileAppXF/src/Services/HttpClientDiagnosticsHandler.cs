/*
 * Wraps an HTTP handler chain and writes each request, each response body and the round-trip time
 * to the debug output. The request content is logged before the inner handler sends, or the URI
 * when there is no content. The response content is logged afterwards, and the stopwatch stops
 * only after that body has been read, so the reported time includes reading it.
 */
namespace Ellalia.Mobile.AppXF.Services
{
    using System.Diagnostics;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The debugger steps over this handler instead of into it.
    /// </summary>
    [DebuggerStepThrough]
    public class HttpClientDiagnosticsHandler : DelegatingHandler
    {
        public HttpClientDiagnosticsHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        /// <summary>
        /// No inner handler is set here, so one must be assigned before the first send, as
        /// DelegatingHandler requires.
        /// </summary>
        public HttpClientDiagnosticsHandler()
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
           CancellationToken cancellationToken)
        {
            if (request.Content != null)
            {
                // The request body is read into a string before it is sent.
                string content = await request.Content.ReadAsStringAsync().ConfigureAwait(false);
                Debug.WriteLine("Start Request: " + request.RequestUri.AbsolutePath + " with request content: " + content);
            }
            else
            {
                Debug.WriteLine(string.Format("Start Request: {0}", request.RequestUri));
            }

            var responseElapsedTime = Stopwatch.StartNew();

            var response = await base.SendAsync(request, cancellationToken);

            if (response.Content != null)
            {
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                Debug.WriteLine(request.RequestUri.AbsolutePath + " response content: " + content);
            }

            responseElapsedTime.Stop();
            Debug.WriteLine(string.Format("{0} response time: {1} ms", request.RequestUri.AbsolutePath, responseElapsedTime.ElapsedMilliseconds));

            return response;
        }
    }
}
