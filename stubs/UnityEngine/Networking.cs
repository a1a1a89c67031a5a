// Stands in for the Unity engine (UnityEngine.Networking) over System.Net.Http.HttpClient: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// One HTTP request. Configure it, call SendWebRequest, and read the outcome once isDone is true.
    /// The exchange runs on a background task; the outcome is written before isDone turns true.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private static readonly object SharedLock = new object();
        private static HttpClient _shared;

        private readonly object _sync = new object();
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private UploadHandler _uploadHandler;
        private DownloadHandler _downloadHandler;
        private CertificateHandler _certificateHandler;
        private UnityWebRequestAsyncOperation _operation;
        private CancellationTokenSource _cancel;
        private Stopwatch _sentFor;
        private int _timeout;
        private bool _finished;
        private bool _aborted;
        private bool _disposed;

        // Written by the background task before the operation completes.
        private long _responseCode;
        private string _error;
        private bool _networkError;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        /// <summary>A GET request that keeps the response body in a DownloadHandlerBuffer.</summary>
        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public string url { get; }
        public string method { get; }

        public UploadHandler uploadHandler
        {
            get => _uploadHandler;
            set { NotSent("upload handler"); _uploadHandler = value; }
        }

        public DownloadHandler downloadHandler
        {
            get => _downloadHandler;
            set { NotSent("download handler"); _downloadHandler = value; }
        }

        public CertificateHandler certificateHandler
        {
            get => _certificateHandler;
            set { NotSent("certificate handler"); _certificateHandler = value; }
        }

        /// <summary>Seconds the whole exchange may take, counted from SendWebRequest; 0 or less waits forever.
        /// Setting it after sending re-arms the limit, still counted from the send.</summary>
        public int timeout
        {
            get => _timeout;
            set
            {
                lock (_sync)
                {
                    _timeout = value;
                    if (_cancel != null && !_finished) Arm();
                }
            }
        }

        public bool isDone => _operation != null && _operation.isDone;

        /// <summary>The HTTP status of the final response; 0 when no response came.</summary>
        public long responseCode => isDone ? _responseCode : 0;

        /// <summary>null on success; a description of the network failure or the HTTP status line otherwise.</summary>
        public string error => isDone ? _error : null;

        public bool isNetworkError => isDone && _networkError;
        public bool isHttpError => isDone && !_networkError && _responseCode >= 400;

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a request header with a null value");
            NotSent("request headers");
            _headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Starts the exchange; the operation completes when the response (or a failure) is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; a request can be sent only once");
            var operation = new UnityWebRequestAsyncOperation();
            HttpRequestMessage message;
            try { message = BuildMessage(); }
            catch (Exception e) when (e is UriFormatException || e is FormatException || e is ArgumentException)
            {
                _operation = operation;
                Fail("Malformed URL: " + e.Message);
                _finished = true;
                operation.Finish();
                return operation;
            }

            lock (_sync)
            {
                _operation = operation;
                _cancel = new CancellationTokenSource();
                _sentFor = Stopwatch.StartNew();
                Arm();
            }
            var download = _downloadHandler;
            var certificates = _certificateHandler;
            var token = _cancel.Token;
            Task.Run(() => Exchange(message, download, certificates, token));
            return operation;
        }

        /// <summary>Aborts a request in flight (it completes with "Request aborted").</summary>
        public void Dispose()
        {
            lock (_sync)
            {
                if (_disposed) return;
                _disposed = true;
                if (_cancel != null && !_finished)
                {
                    _aborted = true;
                    _cancel.Cancel();
                }
            }
        }

        private void NotSent(string what)
        {
            if (_operation != null) throw new InvalidOperationException($"UnityWebRequest has already been sent; its {what} cannot be changed");
        }

        // Called under _sync with _cancel set.
        private void Arm()
        {
            if (_timeout <= 0)
            {
                _cancel.CancelAfter(Timeout.Infinite);
                return;
            }
            var left = _timeout * 1000L - _sentFor.ElapsedMilliseconds;
            _cancel.CancelAfter((int)Math.Max(0L, Math.Min(left, int.MaxValue)));
        }

        private HttpRequestMessage BuildMessage()
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentException("The URL is empty");
            var text = url.Contains("://") ? url : "http://" + url;
            var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), new Uri(text, UriKind.Absolute));
            if (_uploadHandler != null)
                message.Content = new ByteArrayContent(_uploadHandler.Data ?? Array.Empty<byte>());

            var contentTypeSet = false;
            foreach (var header in _headers)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                // Content-Type, Content-Length and the like belong to the body.
                message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                message.Content.Headers.Remove(header.Key);
                if (!message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    throw new ArgumentException($"Cannot set the request header {header.Key}");
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentTypeSet = true;
            }
            if (_uploadHandler != null && !contentTypeSet)
                message.Content.Headers.TryAddWithoutValidation("Content-Type", _uploadHandler.contentType ?? "application/octet-stream");
            return message;
        }

        private async Task Exchange(HttpRequestMessage message, DownloadHandler download, CertificateHandler certificates, CancellationToken token)
        {
            HttpClient own = null;
            try
            {
                var client = certificates == null ? Shared() : own = Client(certificates);
                using (message)
                using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    _responseCode = (long)response.StatusCode;
                    var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    download?.Receive(body, response.Content.Headers.ContentType?.CharSet);
                    if (_responseCode >= 400)
                    {
                        var version = response.Version;
                        var reason = string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase;
                        _error = $"HTTP/{version.Major}.{version.Minor} {_responseCode} {reason}";
                    }
                }
            }
            catch (OperationCanceledException)
            {
                lock (_sync) Fail(_aborted ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                Fail(Describe(e));
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                own?.Dispose();
                lock (_sync)
                {
                    _finished = true;
                    _cancel.Dispose();
                }
                _operation.Finish();
            }
        }

        private void Fail(string error)
        {
            _networkError = true;
            _responseCode = 0;
            _error = error;
        }

        private static string Describe(HttpRequestException e)
        {
            switch (e.HttpRequestError)
            {
                case HttpRequestError.NameResolutionError: return "Cannot resolve destination host";
                case HttpRequestError.ConnectionError: return "Cannot connect to destination host";
                case HttpRequestError.SecureConnectionError: return "Unable to complete SSL connection";
                case HttpRequestError.ResponseEnded: return "Receiving data failed";
            }
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                if (inner is SocketException socket && socket.SocketErrorCode == SocketError.ConnectionRefused) return "Cannot connect to destination host";
                if (inner is AuthenticationException) return "Unable to complete SSL connection";
            }
            return e.Message;
        }

        private static HttpClient Shared()
        {
            lock (SharedLock)
                return _shared ??= new HttpClient(new HttpClientHandler()) { Timeout = Timeout.InfiniteTimeSpan };
        }

        // A request with a certificate handler gets its own client: the handler alone decides whether a server certificate is trusted.
        private static HttpClient Client(CertificateHandler certificates)
        {
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                    certificate != null && certificates.Validate(certificate.RawData)
            };
            return new HttpClient(handler, true) { Timeout = Timeout.InfiniteTimeSpan };
        }
    }

    /// <summary>What SendWebRequest returns: yield it in a coroutine, or poll isDone.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }

        internal void Finish() => Complete();
    }

    /// <summary>Supplies the request body.</summary>
    public class UploadHandler
    {
        internal UploadHandler() { }

        internal byte[] Data;

        /// <summary>Sent as Content-Type unless the request sets that header itself; application/octet-stream when null.</summary>
        public string contentType { get; set; }
    }

    /// <summary>Sends the given bytes as they are (no bytes when null).</summary>
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            Data = data == null ? null : (byte[])data.Clone();
        }
    }

    /// <summary>Receives the response body.</summary>
    public class DownloadHandler
    {
        private byte[] _data;
        private Encoding _encoding;

        internal DownloadHandler() { }

        /// <summary>The body as received (null before anything came).</summary>
        public byte[] data => _data;

        /// <summary>The body decoded with the response's charset, UTF-8 when it names none; "" when empty.</summary>
        public string text => _data == null || _data.Length == 0 ? "" : (_encoding ?? Encoding.UTF8).GetString(_data);

        internal void Receive(byte[] body, string charset)
        {
            Encoding encoding = null;
            if (!string.IsNullOrEmpty(charset))
            {
                try { encoding = Encoding.GetEncoding(charset.Trim('"')); }
                catch (ArgumentException) { }
            }
            _encoding = encoding;
            _data = body;
        }
    }

    /// <summary>Keeps the whole response body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Decides whether a server certificate is trusted; with one set, the system's own checks are not used.</summary>
    public class CertificateHandler
    {
        /// <summary>Given the certificate in DER form; the base trusts none.</summary>
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;

        internal bool Validate(byte[] certificateData) => ValidateCertificate(certificateData);
    }
}
