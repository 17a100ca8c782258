// Stand-in for the contracts of ServiceStack.Interfaces (ServiceStack 4.x), which no registry serves here:
// IService, IPlugin/IAppHost, the Feature flags, the error DTOs (ResponseStatus, ErrorResponse) and the
// ServiceStack.Web request/response contracts (IRequest, IResponse, IHttpFile, IHttpResult, IServiceStackHandler)
// that the project's services, filters and app host use. Implemented by Web.cs, Host.cs and Client.cs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>Marker of a service: the host registers every non-abstract type implementing it.</summary>
    public interface IService
    {
    }

    /// <summary>A plugin added with <c>Plugins.Add(...)</c>; registered when the host is initialised.</summary>
    public interface IPlugin
    {
        void Register(IAppHost appHost);
    }

    /// <summary>What a plugin sees of the host.</summary>
    public interface IAppHost
    {
        HostConfig Config { get; }
        List<IPlugin> Plugins { get; }
        IServiceRoutes Routes { get; }
        List<Action<IRequest, IResponse, object>> GlobalRequestFilters { get; }
        List<Action<IRequest, IResponse, object>> GlobalResponseFilters { get; }
        Dictionary<HttpStatusCode, IServiceStackHandler> CustomErrorHttpHandlers { get; }

    }

    /// <summary>Route table: a path (may hold <c>{Name}</c> segments and a last <c>{Name*}</c>) for a request DTO type.</summary>
    public interface IServiceRoutes
    {
        IServiceRoutes Add<TRequest>(string restPath);
        IServiceRoutes Add<TRequest>(string restPath, string verbs);
        IServiceRoutes Add(Type requestType, string restPath);
        IServiceRoutes Add(Type requestType, string restPath, string verbs);
    }

    /// <summary>The features a host serves (<see cref="HostConfig.EnableFeatures"/>).</summary>
    [Flags]
    public enum Feature : long
    {
        None = 0,
        Metadata = 1 << 0,
        PredefinedRoutes = 1 << 1,
        RequestInfo = 1 << 2,
        Json = 1 << 3,
        Xml = 1 << 4,
        Jsv = 1 << 5,
        Soap11 = 1 << 6,
        Soap12 = 1 << 7,
        Csv = 1 << 8,
        Html = 1 << 9,
        CustomFormat = 1 << 10,
        Markdown = 1 << 11,
        Razor = 1 << 12,
        ProtoBuf = 1 << 13,
        MsgPack = 1 << 14,
        Wire = 1 << 15,
        Soap = Soap11 | Soap12,
        AllFormats = Json | Xml | Jsv | Soap | Csv | Html | CustomFormat | Markdown | Razor | ProtoBuf | MsgPack | Wire,
        All = long.MaxValue,
    }

    public static class FeatureExtensions
    {
        /// <summary><c>Feature.All.Remove(Feature.Metadata)</c>: the flags without the given ones.</summary>
        public static Feature Remove(this Feature features, Feature remove) => features & ~remove;

        public static Feature Add(this Feature features, Feature add) => features | add;

        public static bool Has(this Feature features, Feature feature) => (features & feature) == feature;
    }

    /// <summary>An error's status as carried in error responses (and read back by the client).</summary>
    public class ResponseStatus
    {
        public ResponseStatus()
        {
        }

        public ResponseStatus(string errorCode, string message = null)
        {
            ErrorCode = errorCode;
            Message = message;
        }

        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public List<ResponseError> Errors { get; set; }
        public Dictionary<string, string> Meta { get; set; }
    }

    public class ResponseError
    {
        public string ErrorCode { get; set; }
        public string FieldName { get; set; }
        public string Message { get; set; }
        public Dictionary<string, string> Meta { get; set; }
    }

    /// <summary>The body the host writes when a service fails and nothing else was returned.</summary>
    public class ErrorResponse
    {
        public ResponseStatus ResponseStatus { get; set; }
    }
}

namespace ServiceStack.Web
{
    /// <summary>The HTTP request as services and filters see it.</summary>
    public interface IRequest
    {
        /// <summary>The underlying request: a <see cref="System.Net.HttpListenerRequest"/>.</summary>
        object OriginalRequest { get; }
        IResponse Response { get; }
        string OperationName { get; set; }
        string Verb { get; }
        string HttpMethod { get; }
        string ContentType { get; }
        /// <summary>The content type the response is written in (application/json, application/xml, ...).</summary>
        string ResponseContentType { get; set; }
        object Dto { get; set; }
        Dictionary<string, object> Items { get; }
        NameValueCollection Headers { get; }
        NameValueCollection QueryString { get; }
        NameValueCollection FormData { get; }
        string RawUrl { get; }
        string AbsoluteUri { get; }
        string PathInfo { get; }
        string UserHostAddress { get; }
        /// <summary>X-Forwarded-For, else X-Real-IP, else the address of the remote end point.</summary>
        string RemoteIp { get; }
        string XForwardedFor { get; }
        string XRealIp { get; }
        string UserAgent { get; }
        Uri UrlReferrer { get; }
        bool IsLocal { get; }
        bool IsSecureConnection { get; }
        string[] AcceptTypes { get; }
        IDictionary<string, Cookie> Cookies { get; }
        Stream InputStream { get; }
        long ContentLength { get; }
        IHttpFile[] Files { get; }
        string GetRawBody();
    }

    /// <summary>The HTTP response. Writes are buffered until <see cref="Close"/> (or <c>EndRequest()</c>).</summary>
    public interface IResponse
    {
        /// <summary>The underlying response: a <see cref="System.Net.HttpListenerResponse"/>.</summary>
        object OriginalResponse { get; }
        IRequest Request { get; }
        int StatusCode { get; set; }
        string StatusDescription { get; set; }
        string ContentType { get; set; }
        Stream OutputStream { get; }
        object Dto { get; set; }
        bool IsClosed { get; }
        bool KeepAlive { get; set; }
        Dictionary<string, object> Items { get; }
        void AddHeader(string name, string value);
        void RemoveHeader(string name);
        string GetHeader(string name);
        void Redirect(string url);
        void Write(string text);
        void SetContentLength(long contentLength);
        void Flush();
        /// <summary>Sends what was written and ends the response; later writes are ignored.</summary>
        void Close();
        void End();
    }

    /// <summary>A file of a multipart/form-data request.</summary>
    public interface IHttpFile
    {
        string Name { get; }
        string FileName { get; }
        long ContentLength { get; }
        string ContentType { get; }
        Stream InputStream { get; }
    }

    /// <summary>A result that says how it is written (status, content type, headers, body).</summary>
    public interface IHttpResult
    {
        int Status { get; set; }
        HttpStatusCode StatusCode { get; set; }
        string StatusDescription { get; set; }
        string ContentType { get; set; }
        Dictionary<string, string> Headers { get; }
        object Response { get; set; }
    }

    /// <summary>A handler that answers a whole request itself (e.g. the not-found handler).</summary>
    public interface IServiceStackHandler
    {
        string RequestName { get; }
        Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName);
    }
}

namespace ServiceStack.Common
{
    // The project imports this namespace (a ServiceStack 3.x leftover) but uses nothing from it.
    internal static class NamespaceHolder
    {
    }
}

namespace ServiceStack.Common.Utils
{
    // The project imports this namespace (a ServiceStack 3.x leftover) but uses nothing from it.
    internal static class NamespaceHolder
    {
    }
}
