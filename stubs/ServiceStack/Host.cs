// Stand-in for the ServiceStack 4.x framework host (ServiceStack.dll) and its Funq container, which no registry
// serves here: Service, ServiceStackHost, AppSelfHostBase (an HTTP server on System.Net.HttpListener), HostConfig,
// the route table, request binding (query string, form, JSON body, with ServiceStack.Text), dispatch to the
// Get/Post/Put/Delete/Any methods of the services, the global filters, the error hooks, embedded resources
// (ServiceStack.IO) and the not-found handler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using ServiceStack.Host;
using ServiceStack.Host.HttpListener;
using ServiceStack.IO;
using ServiceStack.Logging;
using ServiceStack.Text;
using ServiceStack.Web;

namespace Funq
{
    /// <summary>The IoC container that the host hands to Configure: nothing is registered in it here, the host makes the services.</summary>
    public class Container
    {
    }
}

namespace ServiceStack
{
    /// <summary>Base of the services: the host creates one per request and sets <see cref="Request"/>.</summary>
    public abstract class Service : IService, IDisposable
    {
        public virtual IRequest Request { get; set; }

        public virtual IResponse Response => Request?.Response;

        /// <summary>
        /// Nothing is released here. ServiceStack's Service also disposes what it opened for the
        /// request, such as its database connection.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// The host's settings. As in ServiceStack, a new HostConfig starts as a copy of the host's current one,
    /// so <c>SetConfig(new HostConfig { ... })</c> keeps what was set before (e.g. EmbeddedResourceSources).
    /// </summary>
    public class HostConfig
    {
        private static HostConfig instance;

        public static HostConfig Instance => instance ??= new HostConfig();

        public static HostConfig ResetInstance() => instance = NewDefault();

        internal static void SetInstance(HostConfig config) => instance = config;

        public HostConfig()
        {
            var current = instance;
            if (current == null)
            {
                InitDefaults();
                return;
            }
            EnableFeatures = current.EnableFeatures;
            EmbeddedResourceSources = current.EmbeddedResourceSources;
            DefaultDocuments = current.DefaultDocuments;
            GlobalResponseHeaders = current.GlobalResponseHeaders;
            MapExceptionToStatusCode = current.MapExceptionToStatusCode;
            DebugMode = current.DebugMode;
            DefaultContentType = current.DefaultContentType;
            WriteErrorsToResponse = current.WriteErrorsToResponse;
        }

        private static HostConfig NewDefault()
        {
            var saved = instance;
            instance = null;
            try
            {
                return new HostConfig();
            }
            finally
            {
                instance = saved;
            }
        }

        private void InitDefaults()
        {
            EnableFeatures = Feature.All;
            EmbeddedResourceSources = new List<Assembly>();
            DefaultDocuments = new List<string> { "default.htm", "default.html", "index.htm", "index.html" };
            GlobalResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "Vary", "Accept" } };
            MapExceptionToStatusCode = new Dictionary<Type, int>();
            DefaultContentType = MimeTypes.Json;
            WriteErrorsToResponse = true;
        }

        public Feature EnableFeatures { get; set; }

        /// <summary>Assemblies whose embedded resources are served by path when no route matches.</summary>
        public List<Assembly> EmbeddedResourceSources { get; set; }

        /// <summary>Files served for a directory path (e.g. "/") from the embedded resources.</summary>
        public List<string> DefaultDocuments { get; set; }

        public Dictionary<string, string> GlobalResponseHeaders { get; set; }

        /// <summary>Status codes for exception types (checked before the built-in mapping).</summary>
        public Dictionary<Type, int> MapExceptionToStatusCode { get; set; }

        /// <summary>Adds the stack trace to error responses.</summary>
        public bool DebugMode { get; set; }

        /// <summary>Content type of the responses when the request asks for none (application/json).</summary>
        public string DefaultContentType { get; set; }

        public bool WriteErrorsToResponse { get; set; }
    }

    /// <summary>The running host, for plugins and handlers.</summary>
    public static class HostContext
    {
        public static ServiceStackHost AppHost => ServiceStackHost.Instance;

        public static HostConfig Config => AppHost?.Config ?? HostConfig.Instance;


        public static T GetPlugin<T>() where T : class, IPlugin => AppHost?.Plugins.OfType<T>().FirstOrDefault();

        public static bool DebugMode => Config.DebugMode;
    }

    /// <summary>
    /// A ServiceStack application: routes, services, filters, plugins and error hooks. Requests are handled by
    /// <see cref="ProcessRequestAsync"/>; <see cref="AppSelfHostBase"/> feeds it from an HttpListener.
    /// </summary>
    public abstract class ServiceStackHost : IAppHost, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServiceStackHost));

        public static ServiceStackHost Instance { get; protected set; }

        protected ServiceStackHost(string serviceName, params Assembly[] assembliesWithServices)
        {
            ServiceName = serviceName;
            ServiceAssemblies = (assembliesWithServices ?? Array.Empty<Assembly>()).Where(a => a != null).Distinct().ToList();
            Config = HostConfig.ResetInstance();
            Container = new Funq.Container();
            Plugins = new List<IPlugin>();
            RoutesTable = new ServiceRoutes();
            ServiceController = new ServiceController();
            GlobalRequestFilters = new List<Action<IRequest, IResponse, object>>();
            GlobalResponseFilters = new List<Action<IRequest, IResponse, object>>();
            CustomErrorHttpHandlers = new Dictionary<HttpStatusCode, IServiceStackHandler>();
        }

        public string ServiceName { get; }
        public List<Assembly> ServiceAssemblies { get; }
        public HostConfig Config { get; protected set; }
        public Funq.Container Container { get; }
        public List<IPlugin> Plugins { get; }
        public IServiceRoutes Routes => RoutesTable;
        public ServiceRoutes RoutesTable { get; }
        public ServiceController ServiceController { get; }
        public List<Action<IRequest, IResponse, object>> GlobalRequestFilters { get; }
        public List<Action<IRequest, IResponse, object>> GlobalResponseFilters { get; }
        public Dictionary<HttpStatusCode, IServiceStackHandler> CustomErrorHttpHandlers { get; }
        public bool IsInitialized { get; private set; }

        /// <summary>Called by <see cref="Init"/> first: routes, filters, plugins, config.</summary>
        public abstract void Configure(Funq.Container container);

        /// <summary>Configures the host, registers the services of the assemblies and the plugins.</summary>
        public virtual ServiceStackHost Init()
        {
            if (IsInitialized)
                return this;
            Instance = this;
            HostConfig.SetInstance(Config);
            Configure(Container);
            foreach (var assembly in ServiceAssemblies)
                ServiceController.RegisterServicesIn(assembly);
            for (var i = 0; i < Plugins.Count; i++)
            {
                try
                {
                    Plugins[i].Register(this);
                }
                catch (Exception ex)
                {
                    Log.Error("Error registering plugin " + Plugins[i].GetType().Name, ex);
                }
            }
            IsInitialized = true;
            return this;
        }

        public virtual void SetConfig(HostConfig config)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));
            HostConfig.SetInstance(config);
        }

        /// <summary>Registers a service type (besides those found in the assemblies).</summary>
        public void RegisterService(Type serviceType) => ServiceController.RegisterService(serviceType);

        public T GetPlugin<T>() where T : class, IPlugin => Plugins.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A service threw: returns what is written instead (default: an <see cref="ErrorResponse"/> in an
        /// <see cref="HttpResult"/> with the status code of the exception).
        /// </summary>
        public virtual object OnServiceException(IRequest httpReq, object request, Exception ex)
        {
            Log.Error("ServiceBase<TRequest>::Service Exception", ex);
            return new HttpResult(CreateErrorResponse(ex), (HttpStatusCode)GetStatusCode(ex));
        }

        /// <summary>Something outside a service failed: writes the error response unless the response is closed.</summary>
        public virtual void OnUncaughtException(IRequest httpReq, IResponse httpRes, string operationName, Exception ex)
        {
            if (httpRes == null || httpRes.IsClosed)
                return;
            try
            {
                httpRes.StatusCode = GetStatusCode(ex);
                httpRes.StatusDescription = ex.GetType().Name;
                if (Config.WriteErrorsToResponse)
                {
                    var contentType = httpReq?.ResponseContentType ?? Config.DefaultContentType ?? MimeTypes.Json;
                    WriteSerialized(httpRes, CreateErrorResponse(ex), contentType);
                }
            }
            finally
            {
                httpRes.EndRequest();
            }
        }

        /// <summary>Called at the end of every request, after the response was sent.</summary>
        public virtual void OnEndRequest(IRequest request = null)
        {
            RequestContext.Instance.EndRequest();
        }

        public virtual int GetStatusCode(Exception ex)
        {
            if (ex == null)
                return 500;
            foreach (var pair in Config.MapExceptionToStatusCode)
            {
                if (pair.Key.IsInstanceOfType(ex))
                    return pair.Value;
            }
            switch (ex)
            {
                case IHasStatusCode hasStatusCode:
                    return hasStatusCode.StatusCode;
                case WebServiceException webServiceException:
                    return webServiceException.StatusCode;
                case ArgumentException _:
                case SerializationException _:
                case FormatException _:
                case XmlException _:
                    return 400;
                case AuthenticationException _:
                    return 401;
                case UnauthorizedAccessException _:
                    return 403;
                case NotImplementedException _:
                case NotSupportedException _:
                    return 405;
                default:
                    return 500;
            }
        }

        public virtual ErrorResponse CreateErrorResponse(Exception ex)
        {
            return new ErrorResponse
            {
                ResponseStatus = new ResponseStatus
                {
                    ErrorCode = ex.GetType().Name,
                    Message = ex.Message,
                    StackTrace = Config.DebugMode ? ex.ToString() : null,
                },
            };
        }

        /// <summary>Handles one request: route, service, handlers, error hooks, then OnEndRequest.</summary>
        public virtual async Task ProcessRequestAsync(IRequest req, IResponse res)
        {
            RequestContext.Instance.StartRequestContext();
            string operationName = null;
            try
            {
                foreach (var header in Config.GlobalResponseHeaders ?? new Dictionary<string, string>())
                    res.AddHeader(header.Key, header.Value);

                var match = RoutesTable.Match(req.Verb, req.PathInfo, ServiceController);
                Type requestType = match?.RequestType;
                string format = null;
                if (requestType == null)
                    requestType = MatchPredefinedRoute(req.PathInfo, out format);

                if (requestType != null)
                {
                    operationName = requestType.Name;
                    req.OperationName = operationName;
                    await ExecuteServiceAsync(req, res, requestType, match?.PathVariables, format);
                }
                else
                {
                    await ProcessNonServiceRequestAsync(req, res);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    OnUncaughtException(req, res, operationName, ex);
                }
                catch (Exception inner)
                {
                    Log.Error("Error in OnUncaughtException", inner);
                }
            }
            finally
            {
                try
                {
                    if (!res.IsClosed)
                        res.Close();
                }
                catch (Exception ex)
                {
                    Log.Warn("Error closing the response", ex);
                }
                try
                {
                    OnEndRequest(req);
                }
                catch (Exception ex)
                {
                    Log.Error("Error in OnEndRequest", ex);
                }
            }
        }

        protected virtual async Task ExecuteServiceAsync(IRequest req, IResponse res, Type requestType,
            Dictionary<string, string> pathVariables, string format)
        {
            req.ResponseContentType = ResolveResponseContentType(req, format);
            var dto = RequestBinder.CreateRequest(req, requestType, pathVariables);
            req.Dto = dto;

            foreach (var filter in GlobalRequestFilters.ToList())
            {
                filter(req, res, dto);
                if (res.IsClosed)
                    return;
            }

            var action = ServiceController.GetAction(requestType, req.Verb);
            if (action == null)
                throw new NotImplementedException(
                    $"Could not find method named {req.Verb}({requestType.Name}) or Any({requestType.Name}) on a service");

            object response;
            try
            {
                response = await ServiceController.ExecuteAsync(action, dto, req);
            }
            catch (Exception ex)
            {
                var errorResponse = OnServiceException(req, dto, ex);
                response = errorResponse is IHttpResult
                    ? errorResponse
                    : new HttpResult(errorResponse, (HttpStatusCode)GetStatusCode(ex));
            }

            res.Dto = response;
            foreach (var filter in GlobalResponseFilters.ToList())
            {
                filter(req, res, response);
                if (res.IsClosed)
                    return;
            }

            WriteResponse(req, res, response);
        }

        protected virtual async Task ProcessNonServiceRequestAsync(IRequest req, IResponse res)
        {
            var pathInfo = req.PathInfo;

            if (req.Verb == HttpMethods.Get || req.Verb == HttpMethods.Head)
            {
                // Only embedded resources are looked up here, while ServiceStack's static file
                // handling also serves files from the host's physical directory.
                var file = ResourceVirtualFiles.Find(Config.EmbeddedResourceSources, pathInfo, Config.DefaultDocuments);
                if (file != null)
                {
                    res.ContentType = file.ContentType;
                    if (req.Verb == HttpMethods.Get)
                    {
                        using (var stream = file.OpenRead())
                            stream.CopyTo(res.OutputStream);
                    }
                    res.EndRequest();
                    return;
                }
            }

            if (CustomErrorHttpHandlers.TryGetValue(HttpStatusCode.NotFound, out var notFoundHandler) && notFoundHandler != null)
            {
                await notFoundHandler.ProcessRequestAsync(req, res, notFoundHandler.RequestName);
                return;
            }

            res.StatusCode = (int)HttpStatusCode.NotFound;
            res.ContentType = MimeTypes.PlainText;
            res.Write("Handler for Request not found: \n\n"
                      + "Request.HttpMethod: " + req.Verb + "\n"
                      + "Request.PathInfo: " + pathInfo + "\n"
                      + "Request.QueryString: " + req.QueryString + "\n"
                      + "Request.RawUrl: " + req.RawUrl + "\n");
            res.EndRequest();
        }

        /// <summary>/json/reply/{Name}, /xml/reply/{Name}, /jsv/reply/{Name} for the known request types.</summary>
        private Type MatchPredefinedRoute(string pathInfo, out string format)
        {
            format = null;
            if (!Config.EnableFeatures.Has(Feature.PredefinedRoutes))
                return null;
            var parts = pathInfo.Trim('/').Split('/');
            // Only "reply" routes are taken here. ServiceStack's predefined "oneway" routes, such
            // as /json/oneway/{Name}, reach the not-found path in this stub.
            if (parts.Length != 3 || !parts[1].Equals("reply", StringComparison.OrdinalIgnoreCase))
                return null;
            var contentType = FormatToContentType(parts[0]);
            if (contentType == null)
                return null;
            var type = ServiceController.FindRequestType(parts[2]) ?? RoutesTable.FindRequestType(parts[2]);
            if (type != null)
                format = parts[0].ToLowerInvariant();
            return type;
        }

        private string FormatToContentType(string format)
        {
            switch ((format ?? string.Empty).ToLowerInvariant())
            {
                case "json":
                    return Config.EnableFeatures.Has(Feature.Json) ? MimeTypes.Json : null;
                case "xml":
                    return Config.EnableFeatures.Has(Feature.Xml) ? MimeTypes.Xml : null;
                case "jsv":
                    return Config.EnableFeatures.Has(Feature.Jsv) ? MimeTypes.Jsv : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The content type the response is written in: the <c>format</c> query parameter, the predefined route,
        /// then the Accept header (JSON preferred, then XML; an Accept with text/html gets JSON), then the
        /// request's own content type, then <see cref="HostConfig.DefaultContentType"/>.
        /// </summary>
        public virtual string ResolveResponseContentType(IRequest req, string format)
        {
            var fromFormat = FormatToContentType(req.QueryString["format"]) ?? FormatToContentType(format);
            if (fromFormat != null)
                return fromFormat;

            var accepts = (req.AcceptTypes ?? Array.Empty<string>())
                .Select(a => a.Split(';')[0].Trim().ToLowerInvariant())
                .Where(a => a.Length > 0)
                .ToList();
            bool Accepts(params string[] types) => accepts.Any(a => types.Contains(a));

            if (Accepts(MimeTypes.Json, "text/json"))
                return MimeTypes.Json;
            // A browser's text/html gets JSON here because no HTML format is registered, while
            // ServiceStack answers with its HTML page of the DTO when its HtmlFormat plugin is
            // loaded.
            if (Accepts(MimeTypes.Html))
                return MimeTypes.Json;
            if (Accepts(MimeTypes.Xml, "text/xml") && Config.EnableFeatures.Has(Feature.Xml))
                return MimeTypes.Xml;
            if (Accepts(MimeTypes.Jsv, "application/jsv") && Config.EnableFeatures.Has(Feature.Jsv))
                return MimeTypes.Jsv;

            var requestContentType = (req.ContentType ?? string.Empty).Split(';')[0].Trim().ToLowerInvariant();
            if ((requestContentType == MimeTypes.Xml || requestContentType == "text/xml") && Config.EnableFeatures.Has(Feature.Xml))
                return MimeTypes.Xml;
            return Config.DefaultContentType ?? MimeTypes.Json;
        }

        /// <summary>Writes a service's result (an object, IHttpResult, string, byte[], Stream or null) and ends the response.</summary>
        public virtual void WriteResponse(IRequest req, IResponse res, object response)
        {
            if (res.IsClosed)
                return;
            var contentType = req.ResponseContentType ?? Config.DefaultContentType ?? MimeTypes.Json;
            var explicitContentType = false;

            if (response is IHttpResult httpResult)
            {
                res.StatusCode = httpResult.Status;
                if (!string.IsNullOrEmpty(httpResult.StatusDescription))
                    res.StatusDescription = httpResult.StatusDescription;
                foreach (var header in httpResult.Headers)
                    res.AddHeader(header.Key, header.Value);
                if (httpResult is HttpResult concrete && res.OriginalResponse is HttpListenerResponse listenerResponse)
                {
                    foreach (var cookie in concrete.Cookies)
                        listenerResponse.AppendCookie(cookie);
                }
                if (!string.IsNullOrEmpty(httpResult.ContentType))
                {
                    contentType = httpResult.ContentType;
                    explicitContentType = true;
                }

                if (httpResult is HttpResult result)
                {
                    if (result.ResponseText != null)
                    {
                        res.ContentType = contentType;
                        res.Write(result.ResponseText);
                        res.EndRequest();
                        return;
                    }
                    if (result.ResponseStream != null)
                    {
                        res.ContentType = contentType;
                        WriteStream(res, result.ResponseStream);
                        return;
                    }
                    if (result.FileInfo != null)
                    {
                        res.ContentType = contentType;
                        WriteStream(res, result.FileInfo.OpenRead());
                        return;
                    }
                }
                response = httpResult.Response;
                if (response == null)
                {
                    if (!string.IsNullOrEmpty(httpResult.ContentType))
                        res.ContentType = httpResult.ContentType;
                    res.EndRequest();
                    return;
                }
            }
            else if (response == null)
            {
                res.StatusCode = (int)HttpStatusCode.NoContent;
                res.EndRequest();
                return;
            }

            switch (response)
            {
                case string text:
                    res.ContentType = contentType;
                    res.Write(text);
                    res.EndRequest();
                    return;
                case byte[] bytes:
                    res.ContentType = explicitContentType ? contentType : MimeTypes.Binary;
                    res.OutputStream.Write(bytes, 0, bytes.Length);
                    res.EndRequest();
                    return;
                case Stream stream:
                    res.ContentType = contentType;
                    WriteStream(res, stream);
                    return;
            }

            WriteSerialized(res, response, contentType);
            res.EndRequest();
        }

        /// <summary>Serializes the object in the content type (JSON with ServiceStack.Text, XML with DataContractSerializer, JSV).</summary>
        public virtual void WriteSerialized(IResponse res, object value, string contentType)
        {
            var mime = (contentType ?? MimeTypes.Json).Split(';')[0].Trim().ToLowerInvariant();
            string body;
            switch (mime)
            {
                case "application/xml":
                case "text/xml":
                    body = SerializeToXml(value);
                    res.ContentType = mime;
                    break;
                case "text/jsv":
                case "application/jsv":
                    body = TypeSerializer.SerializeToString(value, value.GetType());
                    res.ContentType = MimeTypes.Jsv + "; charset=utf-8";
                    break;
                default:
                    body = JsonSerializer.SerializeToString(value, value.GetType());
                    res.ContentType = MimeTypes.Json + "; charset=utf-8";
                    break;
            }
            res.Write(body);
        }

        private static string SerializeToXml(object value)
        {
            var serializer = new DataContractSerializer(value.GetType());
            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                    serializer.WriteObject(writer, value);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static void WriteStream(IResponse res, Stream stream)
        {
            using (stream)
            {
                if (res is ListenerResponse listenerResponse)
                {
                    listenerResponse.WriteStreamAndClose(stream);
                    return;
                }
                stream.CopyTo(res.OutputStream);
                res.EndRequest();
            }
        }

        public virtual void Dispose()
        {
            // Only the static Instance is cleared here; ServiceStack's Dispose also disposes the
            // IoC container and the disposables registered in it.
            if (Instance == this)
                Instance = null;
        }
    }

    /// <summary>A host serving HTTP itself on <see cref="System.Net.HttpListener"/>.</summary>
    public abstract class AppSelfHostBase : ServiceStackHost
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AppSelfHostBase));

        private System.Net.HttpListener listener;
        private Task listenTask;

        protected AppSelfHostBase(string serviceName, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
        }

        /// <summary>The prefix actually listened on (after any fallback).</summary>
        public string ListeningOn { get; private set; }

        public bool IsStarted => listener != null && listener.IsListening;

        /// <summary>
        /// Listens on the prefix (e.g. <c>http://+:8777/</c>) and serves requests on background tasks. When the
        /// prefix cannot be listened on (rights), <c>http://*:port/</c> then <c>http://localhost:port/</c> are tried.
        /// </summary>
        public virtual void Start(string urlBase)
        {
            if (string.IsNullOrWhiteSpace(urlBase))
                throw new ArgumentNullException(nameof(urlBase));
            if (!IsInitialized)
                Init();
            if (IsStarted)
                throw new InvalidOperationException("Already listening on " + ListeningOn);

            Exception firstError = null;
            // The fallback prefixes exist only in this stub. ServiceStack's self host listens on
            // the given prefix alone and lets the HttpListenerException through.
            foreach (var prefix in CandidatePrefixes(urlBase))
            {
                var candidate = new System.Net.HttpListener();
                try
                {
                    candidate.Prefixes.Add(prefix);
                    candidate.Start();
                    listener = candidate;
                    ListeningOn = prefix;
                    if (firstError != null)
                        Log.Warn($"Could not listen on {urlBase} ({firstError.Message}); listening on {prefix}");
                    break;
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is System.Net.Sockets.SocketException)
                {
                    firstError ??= ex;
                    try
                    {
                        candidate.Close();
                    }
                    catch (Exception)
                    {
                        // never started
                    }
                }
            }
            if (listener == null)
                throw firstError ?? new InvalidOperationException("Could not listen on " + urlBase);

            var current = listener;
            listenTask = Task.Run(() => ListenAsync(current));
        }

        private static IEnumerable<string> CandidatePrefixes(string urlBase)
        {
            var prefix = urlBase.EndsWith("/") ? urlBase : urlBase + "/";
            yield return prefix;
            var uriStart = prefix.IndexOf("://", StringComparison.Ordinal);
            if (uriStart < 0)
                yield break;
            var hostStart = uriStart + 3;
            var hostEnd = prefix.IndexOfAny(new[] { ':', '/' }, hostStart);
            if (hostEnd < 0)
                yield break;
            var host = prefix.Substring(hostStart, hostEnd - hostStart);
            if (host == "+")
                yield return prefix.Substring(0, hostStart) + "*" + prefix.Substring(hostEnd);
            if (host == "+" || host == "*")
                yield return prefix.Substring(0, hostStart) + "localhost" + prefix.Substring(hostEnd);
        }

        private async Task ListenAsync(System.Net.HttpListener httpListener)
        {
            while (httpListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await httpListener.GetContextAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                catch (HttpListenerException ex)
                {
                    if (!httpListener.IsListening)
                        break;
                    Log.Warn("HttpListener error", ex);
                    continue;
                }
                _ = Task.Run(() => ProcessContextAsync(context));
            }
        }

        private async Task ProcessContextAsync(HttpListenerContext context)
        {
            ListenerRequest request = null;
            try
            {
                request = new ListenerRequest(context);
                await ProcessRequestAsync(request, request.Response).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.Error("Error processing " + context.Request.HttpMethod + " " + context.Request.RawUrl, ex);
                if (request?.Response is ListenerResponse response)
                    response.Abort();
                else
                {
                    try
                    {
                        context.Response.Abort();
                    }
                    catch (Exception)
                    {
                        // already gone
                    }
                }
            }
        }

        /// <summary>Stops listening (requests being served finish).</summary>
        public virtual void Stop()
        {
            var current = listener;
            listener = null;
            if (current == null)
                return;
            try
            {
                if (current.IsListening)
                    current.Stop();
                current.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                listenTask?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
            listenTask = null;
        }

        public override void Dispose()
        {
            Stop();
            base.Dispose();
        }
    }

    /// <summary>The ServiceStack 4.0 name of the self host.</summary>
    public abstract class AppHostHttpListenerBase : AppSelfHostBase
    {
        protected AppHostHttpListenerBase(string serviceName, params Assembly[] assembliesWithServices)
            : base(serviceName, assembliesWithServices)
        {
        }
    }
}

namespace ServiceStack.Host
{
    /// <summary>A route: its path (with <c>{Name}</c> variables, a last <c>{Name*}</c> taking the rest) and verbs.</summary>
    public class RestPath
    {
        private readonly string[] segments;

        public RestPath(Type requestType, string path, string verbs)
        {
            RequestType = requestType ?? throw new ArgumentNullException(nameof(requestType));
            Path = "/" + (path ?? string.Empty).Trim().Trim('/');
            segments = Path.Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            Verbs = string.IsNullOrWhiteSpace(verbs)
                ? null
                : verbs.Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.ToUpperInvariant()).ToArray();
        }

        public Type RequestType { get; }
        public string Path { get; }
        public string[] Verbs { get; }

        public bool AllowsVerb(string verb) => Verbs == null || Verbs.Contains(verb) || (verb == HttpMethods.Head && Verbs.Contains(HttpMethods.Get));

        /// <summary>The path variables when the path matches (case-insensitive), else null.</summary>
        public Dictionary<string, string> Match(string[] pathSegments)
        {
            var variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (var i = 0; i < segments.Length; i++)
            {
                var segment = segments[i];
                var isVariable = segment.Length > 2 && segment[0] == '{' && segment[segment.Length - 1] == '}';
                if (isVariable && segment.EndsWith("*}") && i == segments.Length - 1)
                {
                    variables[segment.Substring(1, segment.Length - 3)] = string.Join("/", pathSegments.Skip(i));
                    return variables;
                }
                if (i >= pathSegments.Length)
                    return null;
                if (isVariable)
                    variables[segment.Substring(1, segment.Length - 2)] = pathSegments[i];
                else if (!string.Equals(segment, pathSegments[i], StringComparison.OrdinalIgnoreCase))
                    return null;
            }
            return pathSegments.Length == segments.Length ? variables : null;
        }

        /// <summary>Literal segments weigh more than variables: the most specific route wins.</summary>
        public int Score => segments.Sum(s => s.StartsWith("{") ? 1 : 10);
    }

    public class RouteMatch
    {
        public RestPath RestPath { get; set; }
        public Type RequestType => RestPath.RequestType;
        public Dictionary<string, string> PathVariables { get; set; }
    }

    /// <summary>The route table of a host.</summary>
    public class ServiceRoutes : IServiceRoutes
    {
        private readonly List<RestPath> restPaths = new List<RestPath>();
        private readonly object gate = new object();

        public IServiceRoutes Add<TRequest>(string restPath) => Add(typeof(TRequest), restPath, null);

        public IServiceRoutes Add<TRequest>(string restPath, string verbs) => Add(typeof(TRequest), restPath, verbs);

        public IServiceRoutes Add(Type requestType, string restPath) => Add(requestType, restPath, null);

        public IServiceRoutes Add(Type requestType, string restPath, string verbs)
        {
            var path = new RestPath(requestType, restPath, verbs);
            lock (gate)
                restPaths.Add(path);
            return this;
        }

        public IReadOnlyList<RestPath> RestPaths
        {
            get
            {
                lock (gate)
                    return restPaths.ToList();
            }
        }


        public Type FindRequestType(string name) =>
            RestPaths.Select(p => p.RequestType).FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)
                                                                  || string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The route for the verb and path: the most specific match, preferring (among equal ones) a request
        /// type that a service handles for that verb, then the first registered.
        /// </summary>
        public RouteMatch Match(string verb, string pathInfo, ServiceController services)
        {
            var pathSegments = (pathInfo ?? "/").Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            RouteMatch best = null;
            var bestScore = int.MinValue;
            foreach (var restPath in RestPaths)
            {
                if (!restPath.AllowsVerb(verb))
                    continue;
                var variables = restPath.Match(pathSegments);
                if (variables == null)
                    continue;
                var score = restPath.Score * 2 + (services != null && services.GetAction(restPath.RequestType, verb) != null ? 1 : 0);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = new RouteMatch { RestPath = restPath, PathVariables = variables };
                }
            }
            return best;
        }
    }

    /// <summary>A service method for a request type.</summary>
    public class ServiceAction
    {
        public Type ServiceType { get; set; }
        public MethodInfo Method { get; set; }
        public Type RequestType { get; set; }
        public string Verb { get; set; }
    }

    /// <summary>
    /// The services of a host and their actions: public instance methods named after an HTTP verb
    /// (Get, Post, Put, Delete, Patch, Head, Options) or Any, with the request DTO as only parameter.
    /// </summary>
    public class ServiceController
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServiceController));
        private static readonly string[] ActionNames = { "ANY", "GET", "POST", "PUT", "DELETE", "PATCH", "HEAD", "OPTIONS" };

        private readonly Dictionary<Type, Dictionary<string, ServiceAction>> actions = new Dictionary<Type, Dictionary<string, ServiceAction>>();
        private readonly HashSet<Type> services = new HashSet<Type>();
        private readonly object gate = new object();

        public void RegisterServicesIn(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types)
            {
                if (type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && typeof(IService).IsAssignableFrom(type))
                    RegisterService(type);
            }
        }

        public void RegisterService(Type serviceType)
        {
            lock (gate)
            {
                if (!services.Add(serviceType))
                    return;
                foreach (var method in serviceType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    var verb = method.Name.ToUpperInvariant();
                    if (!ActionNames.Contains(verb) || method.IsGenericMethodDefinition || method.DeclaringType == typeof(Service))
                        continue;
                    var parameters = method.GetParameters();
                    if (parameters.Length != 1 || parameters[0].ParameterType.IsByRef)
                        continue;
                    var requestType = parameters[0].ParameterType;
                    if (!actions.TryGetValue(requestType, out var byVerb))
                        actions[requestType] = byVerb = new Dictionary<string, ServiceAction>();
                    if (byVerb.TryGetValue(verb, out var existing))
                    {
                        // A second service for the same verb of a request type is only logged and
                        // skipped here, while ServiceStack refuses such a registration with an
                        // exception because each request DTO may be handled by one service.
                        if (existing.ServiceType != serviceType)
                            Log.Warn($"{verb}({requestType.Name}) of {serviceType.Name} ignored: already served by {existing.ServiceType.Name}");
                        continue;
                    }
                    byVerb[verb] = new ServiceAction { ServiceType = serviceType, Method = method, RequestType = requestType, Verb = verb };
                }
            }
        }

        public Type FindRequestType(string name)
        {
            lock (gate)
            {
                return actions.Keys.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                       ?? actions.Keys.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>The method for the verb, else the Any method, else null.</summary>
        public ServiceAction GetAction(Type requestType, string verb)
        {
            lock (gate)
            {
                if (!actions.TryGetValue(requestType, out var byVerb))
                    return null;
                if (verb != null && byVerb.TryGetValue(verb.ToUpperInvariant(), out var action))
                    return action;
                return byVerb.TryGetValue("ANY", out action) ? action : null;
            }
        }

        /// <summary>Runs the action on a new service instance; a Task result is awaited and its value returned.</summary>
        public async Task<object> ExecuteAsync(ServiceAction action, object requestDto, IRequest req)
        {
            // The service is built with its parameterless constructor and nothing is injected,
            // while ServiceStack resolves services from its Funq container and autowires their
            // dependencies.
            var service = Activator.CreateInstance(action.ServiceType);
            try
            {
                if (service is Service serviceBase)
                    serviceBase.Request = req;
                else
                {
                    var requestProperty = action.ServiceType.GetProperty("Request", BindingFlags.Public | BindingFlags.Instance);
                    if (requestProperty != null && requestProperty.CanWrite && requestProperty.PropertyType.IsAssignableFrom(req.GetType()))
                        requestProperty.SetValue(service, req);
                }

                var result = action.Method.Invoke(service, BindingFlags.DoNotWrapExceptions, null, new[] { requestDto }, null);
                if (result is Task task)
                {
                    await task.ConfigureAwait(false);
                    return GetTaskResult(task);
                }
                return result;
            }
            finally
            {
                (service as IDisposable)?.Dispose();
            }
        }

        private static object GetTaskResult(Task task)
        {
            for (var type = task.GetType(); type != null && type != typeof(Task); type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var resultType = type.GetGenericArguments()[0];
                    if (resultType.Name == "VoidTaskResult")
                        return null;
                    return type.GetProperty("Result").GetValue(task);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Creates the request DTO: the body (JSON, XML or JSV by its content type) first, then the query string,
    /// the form fields and the path variables, converted to the property types (case-insensitive names).
    /// </summary>
    public static class RequestBinder
    {
        public static object CreateRequest(IRequest req, Type requestType, Dictionary<string, string> pathVariables = null)
        {
            object dto = null;
            var contentType = (req.ContentType ?? string.Empty).Split(';')[0].Trim().ToLowerInvariant();
            var isForm = contentType == MimeTypes.FormUrlEncoded || contentType == MimeTypes.MultiPartFormData;
            if (!isForm && req.Verb != HttpMethods.Get && req.Verb != HttpMethods.Head)
            {
                var body = req.GetRawBody();
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try
                    {
                        if (contentType.Contains("json") || (contentType.Length == 0 || contentType == MimeTypes.PlainText) && LooksLikeJson(body))
                            dto = JsonSerializer.DeserializeFromString(body, requestType);
                        else if (contentType == MimeTypes.Xml || contentType == "text/xml")
                            dto = DeserializeXml(body, requestType);
                        else if (contentType.Contains("jsv"))
                            dto = TypeSerializer.DeserializeFromString(body, requestType);
                    }
                    catch (Exception ex) when (!(ex is SerializationException))
                    {
                        throw new SerializationException($"Could not deserialize '{contentType}' request body into {requestType.Name}: {ex.Message}", ex);
                    }
                }
            }

            dto ??= CreateInstance(requestType);
            Populate(dto, req.QueryString);
            if (isForm)
                Populate(dto, req.FormData);
            if (pathVariables != null && pathVariables.Count > 0)
            {
                var values = new NameValueCollection();
                foreach (var pair in pathVariables)
                    values[pair.Key] = pair.Value;
                Populate(dto, values);
            }
            return dto;
        }

        public static object CreateInstance(Type type)
        {
            if (type.IsInterface || type.IsAbstract || type.ContainsGenericParameters)
                throw new NotSupportedException($"Cannot create a request of the type {type.FullName}");
            if (type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType)
                return Activator.CreateInstance(type);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Sets the DTO's public properties from the values whose names match (case-insensitive).</summary>
        public static void Populate(object dto, NameValueCollection values)
        {
            if (dto == null || values == null || values.Count == 0)
                return;
            var type = dto.GetType();
            foreach (var key in values.AllKeys)
            {
                if (string.IsNullOrEmpty(key))
                    continue;
                var property = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null || !property.CanWrite || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                    continue;
                var value = values[key];
                object converted;
                try
                {
                    if (!TryConvert(value, property.PropertyType, out converted))
                        continue;
                }
                catch (Exception ex)
                {
                    throw new SerializationException(
                        $"Unable to bind to request '{type.Name}': '{value}' is not a valid value of '{property.Name}' ({property.PropertyType.Name})", ex);
                }
                property.SetValue(dto, converted);
            }
        }

        /// <summary>A string value of a query string or form, as the type (JSV, which also reads JSON).</summary>
        public static bool TryConvert(string value, Type type, out object converted)
        {
            converted = null;
            if (value == null)
                return false;
            if (type == typeof(string) || type == typeof(object))
            {
                converted = value;
                return true;
            }
            if (value.Length == 0)
                return false;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum)
            {
                converted = Enum.Parse(underlying, value.Trim(), ignoreCase: true);
                return true;
            }
            if (underlying == typeof(bool))
            {
                var text = value.Trim();
                converted = text == "1" || text.Equals("on", StringComparison.OrdinalIgnoreCase) || bool.Parse(text);
                return true;
            }
            converted = TypeSerializer.DeserializeFromString(value, type);
            if (converted == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                throw new FormatException("No value");
            return true;
        }

        private static bool LooksLikeJson(string body)
        {
            var trimmed = body.TrimStart();
            return trimmed.StartsWith("{") || trimmed.StartsWith("[");
        }

        private static object DeserializeXml(string body, Type type)
        {
            var serializer = new DataContractSerializer(type);
            using (var reader = XmlReader.Create(new StringReader(body)))
                return serializer.ReadObject(reader);
        }
    }
}

namespace ServiceStack.IO
{
    /// <summary>An embedded resource found for a request path.</summary>
    public class ResourceVirtualFile
    {
        public Assembly Assembly { get; set; }
        public string ResourceName { get; set; }
        public string VirtualPath { get; set; }
        public string ContentType => MimeTypes.GetMimeType(VirtualPath);

        public Stream OpenRead() => Assembly.GetManifestResourceStream(ResourceName);
    }

    /// <summary>
    /// Serves embedded resources by path: "/css/site.css" is the resource "{Namespace}.css.site.css"
    /// (directory names as the compiler names them: '-' and ' ' become '_').
    /// </summary>
    public static class ResourceVirtualFiles
    {
        public static ResourceVirtualFile Find(IEnumerable<Assembly> assemblies, string pathInfo, IEnumerable<string> defaultDocuments = null)
        {
            if (assemblies == null)
                return null;
            var path = (pathInfo ?? "/").Trim('/');
            var candidates = new List<string>();
            if (path.Length > 0)
                candidates.Add(path);
            foreach (var document in defaultDocuments ?? Enumerable.Empty<string>())
                candidates.Add(path.Length == 0 ? document : path + "/" + document);

            foreach (var candidate in candidates)
            {
                if (candidate.Contains(".."))
                    continue;
                var parts = candidate.Split('/');
                for (var i = 0; i < parts.Length - 1; i++)
                    parts[i] = parts[i].Replace('-', '_').Replace(' ', '_');
                var suffix = "." + string.Join(".", parts);
                foreach (var assembly in assemblies.Where(a => a != null).Distinct())
                {
                    var name = assembly.GetManifestResourceNames()
                        .Where(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(n => n.Length)
                        .FirstOrDefault();
                    if (name != null)
                        return new ResourceVirtualFile { Assembly = assembly, ResourceName = name, VirtualPath = "/" + candidate };
                }
            }
            return null;
        }
    }
}
