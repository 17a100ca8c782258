// Stand-in for ServiceStack.Razor (ServiceStack 4.x, precompiled views), which no registry serves here: the
// RazorFormat plugin finding the precompiled pages (ViewPage subclasses with [VirtualPath("~/x.cshtml")]) in
// LoadFromAssemblies, RazorHandler rendering one (e.g. as the not-found handler), and the ViewPage base and
// the ServiceStack.Html helper (Html.Raw) that the RazorGenerator output uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ServiceStack.Html;
using ServiceStack.Razor.Compilation.CodeTransformers;
using ServiceStack.Web;

namespace ServiceStack.Razor.Compilation.CodeTransformers
{
    /// <summary>The virtual path of a precompiled page, e.g. <c>~/default.cshtml</c>.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class VirtualPathAttribute : Attribute
    {
        public VirtualPathAttribute(string virtualPath)
        {
            VirtualPath = virtualPath;
        }

        public string VirtualPath { get; }
    }
}

namespace ServiceStack.Html
{
    /// <summary>Text written as is (not HTML-encoded) by <see cref="Razor.ViewPage.Write"/>.</summary>
    public interface IHtmlString
    {
        string ToHtmlString();
    }

    public sealed class MvcHtmlString : IHtmlString
    {
        private readonly string value;

        public MvcHtmlString(string value)
        {
            this.value = value ?? string.Empty;
        }

        public string ToHtmlString() => value;

        public override string ToString() => value;
    }

    /// <summary>The <c>Html</c> of a page.</summary>
    public class HtmlHelper
    {
        public MvcHtmlString Raw(string value) => new MvcHtmlString(value);
    }
}

namespace ServiceStack.Razor
{
    /// <summary>
    /// Base of the precompiled Razor pages: <see cref="Execute"/> writes the page with <see cref="WriteLiteral"/>
    /// (as is) and <see cref="Write"/> (HTML-encoded unless an <see cref="IHtmlString"/>).
    /// </summary>
    public abstract class ViewPage
    {
        public TextWriter Output { get; } = new StringWriter();
        public HtmlHelper Html { get; } = new HtmlHelper();

        public abstract void Execute();

        public virtual void WriteLiteral(object value)
        {
            if (value != null)
                Output.Write(value.ToString());
        }

        public virtual void Write(object value)
        {
            if (value == null)
                return;
            if (value is IHtmlString htmlString)
                Output.Write(htmlString.ToHtmlString());
            else
                Output.Write(WebUtility.HtmlEncode(value.ToString()));
        }
    }

    /// <summary>
    /// The plugin of the precompiled pages: finds in <see cref="LoadFromAssemblies"/> the ViewPage types with a
    /// [VirtualPath], by path ("/" → "~/default.cshtml", "/x" → "~/x.cshtml").
    /// </summary>
    public class RazorFormat : IPlugin
    {
        private const string DefaultPageName = "default.cshtml";
        private readonly Dictionary<string, Type> pages = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static RazorFormat Instance { get; private set; }

        public List<Assembly> LoadFromAssemblies { get; } = new List<Assembly>();

        public void Register(IAppHost appHost)
        {
            foreach (var type in LoadFromAssemblies.Distinct().SelectMany(assembly => assembly.GetTypes())
                         .Where(t => typeof(ViewPage).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var virtualPath = type.GetCustomAttribute<VirtualPathAttribute>()?.VirtualPath;
                if (virtualPath != null)
                    pages[virtualPath] = type;
            }
            Instance = this;
        }

        /// <summary>The page type of a request path, or null.</summary>
        public Type FindPageType(string pathInfo)
        {
            var path = "/" + (pathInfo ?? "").Trim('/');
            pages.TryGetValue(path == "/" ? "~/" + DefaultPageName : "~" + path + ".cshtml", out var type);
            return type;
        }

        /// <summary>Renders the page to HTML.</summary>
        public string RenderToHtml(Type pageType)
        {
            var page = (ViewPage)Activator.CreateInstance(pageType);
            page.Execute();
            return page.Output.ToString();
        }
    }

    /// <summary>Answers a request with a Razor page (text/html), e.g. <c>new RazorHandler("/")</c> for "~/default.cshtml".</summary>
    public class RazorHandler : IServiceStackHandler
    {
        public RazorHandler(string pathInfo)
        {
            PathInfo = pathInfo;
        }

        public string PathInfo { get; }
        public string RequestName => PathInfo;

        public Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName)
        {
            if (httpRes.IsClosed)
                return Task.CompletedTask;
            var pageType = RazorFormat.Instance?.FindPageType(PathInfo);
            if (pageType == null)
            {
                httpRes.StatusCode = (int)HttpStatusCode.NotFound;
                httpRes.ContentType = MimeTypes.PlainText;
                httpRes.Write("Razor page not found: " + PathInfo);
            }
            else
            {
                httpRes.ContentType = MimeTypes.Html + "; charset=utf-8";
                httpRes.Write(RazorFormat.Instance.RenderToHtml(pageType));
            }
            httpRes.EndRequest();
            return Task.CompletedTask;
        }
    }
}
