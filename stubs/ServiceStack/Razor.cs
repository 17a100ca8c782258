// Stand-in for ServiceStack.Razor (ServiceStack 4.x, precompiled views), which no registry serves here: the
// RazorFormat plugin finding the precompiled pages (ViewPage subclasses with [VirtualPath("~/x.cshtml")]) in
// LoadFromAssemblies, RazorHandler rendering one (e.g. as the not-found handler), the ViewPage base the
// RazorGenerator output derives from, and the ServiceStack.Html helpers it uses (Html.Raw).
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ServiceStack.Html;
using ServiceStack.Logging;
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
        public static readonly MvcHtmlString Empty = new MvcHtmlString(string.Empty);

        private readonly string value;

        public MvcHtmlString(string value)
        {
            this.value = value ?? string.Empty;
        }

        public static MvcHtmlString Create(string value) => new MvcHtmlString(value);

        public static bool IsNullOrEmpty(MvcHtmlString value) => value == null || value.value.Length == 0;

        public string ToHtmlString() => value;

        public override string ToString() => value;
    }

    /// <summary>The <c>Html</c> of a page.</summary>
    public class HtmlHelper
    {
        public HtmlHelper(Razor.ViewPage page)
        {
            Page = page;
        }

        public Razor.ViewPage Page { get; }

        public MvcHtmlString Raw(string value) => new MvcHtmlString(value);

        public MvcHtmlString Raw(object value) => new MvcHtmlString(value?.ToString());

        public string Encode(object value) => value == null ? string.Empty : WebUtility.HtmlEncode(value.ToString());

        public string Encode(string value) => WebUtility.HtmlEncode(value ?? string.Empty);

        public string AttributeEncode(string value) => WebUtility.HtmlEncode(value ?? string.Empty);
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
        private readonly Dictionary<string, Action> sections = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        private HtmlHelper html;

        public TextWriter Output { get; set; } = new StringWriter();
        public HtmlHelper Html => html ??= new HtmlHelper(this);
        /// <summary>The layout page (a virtual path or a name, e.g. "_Layout"), rendered around this one.</summary>
        public string Layout { get; set; }
        public dynamic Model { get; set; }
        public dynamic ViewBag { get; } = new ExpandoObject();
        public IRequest Request { get; set; }
        public IResponse Response { get; set; }
        public string VirtualPath { get; internal set; }
        /// <summary>What the child page wrote, for the layout's RenderBody.</summary>
        public string ChildBody { get; internal set; }
        internal ViewPage ChildPage { get; set; }

        public abstract void Execute();

        public virtual void WriteLiteral(object value)
        {
            if (value != null)
                Output.Write(value.ToString());
        }

        public virtual void Write(object value) => WriteTo(Output, value);

        public virtual void WriteTo(TextWriter writer, object value)
        {
            if (value == null)
                return;
            if (value is IHtmlString htmlString)
                writer.Write(htmlString.ToHtmlString());
            else
                writer.Write(WebUtility.HtmlEncode(value.ToString()));
        }

        public virtual void WriteLiteralTo(TextWriter writer, object value)
        {
            if (value != null)
                writer.Write(value.ToString());
        }

        /// <summary>An attribute of the generated code: name="values", left out when every value is null or false.</summary>
        public virtual void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix,
            params AttributeValue[] values)
        {
            var present = values.Where(v => v.Value.Item1 != null && !(v.Value.Item1 is bool b && !b)).ToList();
            if (values.Length > 0 && present.Count == 0)
                return;
            Output.Write(prefix.Item1);
            foreach (var value in present)
            {
                Output.Write(value.Prefix.Item1);
                var item = value.Value.Item1;
                if (item is bool)
                    Output.Write(name);
                else if (value.Literal)
                    Output.Write(item.ToString());
                else
                    WriteTo(Output, item);
            }
            Output.Write(suffix.Item1);
        }

        public void DefineSection(string name, Action action) => sections[name] = action;

        public bool IsSectionDefined(string name) => ChildPage != null && ChildPage.sections.ContainsKey(name);

        /// <summary>In a layout: the child page's section.</summary>
        public MvcHtmlString RenderSection(string name, bool required = false)
        {
            if (ChildPage != null && ChildPage.sections.TryGetValue(name, out var section))
            {
                var saved = ChildPage.Output;
                var writer = new StringWriter();
                ChildPage.Output = writer;
                try
                {
                    section();
                }
                finally
                {
                    ChildPage.Output = saved;
                }
                return new MvcHtmlString(writer.ToString());
            }
            if (required)
                throw new InvalidOperationException("Section not defined: " + name);
            return MvcHtmlString.Empty;
        }

        public MvcHtmlString RenderSection(string name) => RenderSection(name, false);

        /// <summary>In a layout: what the child page wrote.</summary>
        public MvcHtmlString RenderBody() => new MvcHtmlString(ChildBody ?? string.Empty);

        public string Href(string path) => path != null && path.StartsWith("~/") ? path.Substring(1) : path;
    }

    /// <summary>A page whose Model is typed.</summary>
    public abstract class ViewPage<TModel> : ViewPage
    {
        public new TModel Model
        {
            get => (TModel)(object)base.Model;
            set => base.Model = value;
        }
    }

    /// <summary>A value of an attribute in RazorGenerator's output.</summary>
    public class AttributeValue
    {
        public AttributeValue(Tuple<string, int> prefix, Tuple<object, int> value, bool literal)
        {
            Prefix = prefix;
            Value = value;
            Literal = literal;
        }

        public Tuple<string, int> Prefix { get; }
        public Tuple<object, int> Value { get; }
        public bool Literal { get; }

        public static AttributeValue FromTuple(Tuple<Tuple<string, int>, Tuple<object, int>, bool> value) =>
            new AttributeValue(value.Item1, value.Item2, value.Item3);

        public static implicit operator AttributeValue(Tuple<Tuple<string, int>, Tuple<object, int>, bool> value) => FromTuple(value);
    }

    /// <summary>
    /// The plugin of the precompiled pages: finds in <see cref="LoadFromAssemblies"/> the ViewPage types with a
    /// [VirtualPath], and serves them by path ("/" → "~/default.cshtml", "/x" → "~/x.cshtml").
    /// </summary>
    public class RazorFormat : IPlugin
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RazorFormat));

        private readonly Dictionary<string, Type> pages = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private readonly object gate = new object();

        public static RazorFormat Instance { get; private set; }

        public RazorFormat()
        {
            LoadFromAssemblies = new List<Assembly>();
            DefaultPageName = "default.cshtml";
        }

        public List<Assembly> LoadFromAssemblies { get; set; }
        public string DefaultPageName { get; set; }

        /// <summary>Whether pages are served by their path (besides RazorHandler).</summary>
        public bool EnablePageRoutes { get; set; } = true;

        public IReadOnlyDictionary<string, Type> Pages
        {
            get
            {
                lock (gate)
                    return new Dictionary<string, Type>(pages, StringComparer.OrdinalIgnoreCase);
            }
        }

        public void Register(IAppHost appHost)
        {
            Instance = this;
            LoadPages();
            if (appHost == null || !appHost.Config.EnableFeatures.Has(Feature.Razor))
                return;
            appHost.CatchAllHandlers.Add((httpMethod, pathInfo) =>
            {
                if (!EnablePageRoutes || (httpMethod != HttpMethods.Get && httpMethod != HttpMethods.Head))
                    return null;
                return FindPageType(pathInfo) != null ? new RazorHandler(pathInfo) { RazorFormat = this } : null;
            });
        }

        /// <summary>(Re)reads the pages of <see cref="LoadFromAssemblies"/>.</summary>
        public void LoadPages()
        {
            lock (gate)
            {
                pages.Clear();
                foreach (var assembly in LoadFromAssemblies.Where(a => a != null).Distinct())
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
                    foreach (var type in types.Where(t => typeof(ViewPage).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
                    {
                        var attribute = type.GetCustomAttribute<VirtualPathAttribute>();
                        if (attribute?.VirtualPath == null)
                            continue;
                        var path = NormalizeVirtualPath(attribute.VirtualPath);
                        if (pages.ContainsKey(path))
                            Log.Warn($"Razor page {path} of {type.FullName} ignored: already {pages[path].FullName}");
                        else
                            pages[path] = type;
                    }
                }
            }
        }

        /// <summary>The page type of a request path or virtual path, or null.</summary>
        public Type FindPageType(string pathInfoOrVirtualPath)
        {
            foreach (var candidate in CandidateVirtualPaths(pathInfoOrVirtualPath))
            {
                lock (gate)
                {
                    if (pages.TryGetValue(candidate, out var type))
                        return type;
                }
            }
            return null;
        }

        private IEnumerable<string> CandidateVirtualPaths(string path)
        {
            var trimmed = (path ?? "/").Trim();
            if (trimmed.StartsWith("~"))
                trimmed = trimmed.Substring(1);
            trimmed = "/" + trimmed.Trim('/');
            if (trimmed.EndsWith(".cshtml", StringComparison.OrdinalIgnoreCase))
            {
                yield return "~" + trimmed;
                yield break;
            }
            if (trimmed == "/")
            {
                yield return "~/" + DefaultPageName;
                yield break;
            }
            yield return "~" + trimmed + ".cshtml";
            yield return "~" + trimmed + "/" + DefaultPageName;
            var name = trimmed.Substring(trimmed.LastIndexOf('/') + 1);
            yield return "~/Views/Shared/" + name + ".cshtml";
            yield return "~/Views/" + name + ".cshtml";
        }

        private static string NormalizeVirtualPath(string virtualPath)
        {
            var path = virtualPath.Replace('\\', '/').Trim();
            if (path.StartsWith("~"))
                path = path.Substring(1);
            return "~/" + path.TrimStart('/');
        }

        /// <summary>Renders the page (and its layouts) to HTML.</summary>
        public string RenderToHtml(string pathInfoOrVirtualPath, IRequest request = null, IResponse response = null, object model = null)
        {
            var type = FindPageType(pathInfoOrVirtualPath)
                       ?? throw new FileNotFoundException("No Razor page for " + pathInfoOrVirtualPath);
            return RenderToHtml(type, request, response, model);
        }

        public string RenderToHtml(Type pageType, IRequest request = null, IResponse response = null, object model = null)
        {
            var page = CreatePage(pageType, request, response, model);
            page.Execute();
            var body = page.Output.ToString();

            var child = page;
            var seen = new HashSet<Type> { pageType };
            while (!string.IsNullOrEmpty(child.Layout))
            {
                var layoutType = FindPageType(child.Layout);
                if (layoutType == null)
                    throw new FileNotFoundException("No Razor layout " + child.Layout + " for " + child.VirtualPath);
                if (!seen.Add(layoutType))
                    throw new InvalidOperationException("Razor layout loop at " + child.Layout);
                var layout = CreatePage(layoutType, request, response, model);
                layout.ChildPage = child;
                layout.ChildBody = body;
                layout.Execute();
                body = layout.Output.ToString();
                child = layout;
            }
            return body;
        }

        private static ViewPage CreatePage(Type pageType, IRequest request, IResponse response, object model)
        {
            var page = (ViewPage)Activator.CreateInstance(pageType);
            page.Output = new StringWriter();
            page.Request = request;
            page.Response = response;
            page.Model = model ?? request?.Dto;
            page.VirtualPath = pageType.GetCustomAttribute<VirtualPathAttribute>()?.VirtualPath;
            return page;
        }
    }

    /// <summary>Answers a request with a Razor page (text/html), e.g. <c>new RazorHandler("/")</c> for "~/default.cshtml".</summary>
    public class RazorHandler : IServiceStackHandler
    {
        public RazorHandler(string pathInfo)
        {
            PathInfo = pathInfo;
        }

        public string PathInfo { get; set; }
        public RazorFormat RazorFormat { get; set; }
        public object Model { get; set; }
        public string RequestName => PathInfo;

        public Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName)
        {
            if (httpRes.IsClosed)
                return Task.CompletedTask;
            var format = RazorFormat ?? HostContext.GetPlugin<RazorFormat>() ?? RazorFormat.Instance;
            var pageType = format?.FindPageType(PathInfo);
            if (pageType == null)
            {
                httpRes.StatusCode = (int)HttpStatusCode.NotFound;
                httpRes.ContentType = MimeTypes.PlainText;
                httpRes.Write("Razor page not found: " + PathInfo);
                httpRes.EndRequest();
                return Task.CompletedTask;
            }
            var html = format.RenderToHtml(pageType, httpReq, httpRes, Model);
            if (httpRes.IsClosed)
                return Task.CompletedTask;
            httpRes.ContentType = MimeTypes.Html + "; charset=utf-8";
            httpRes.Write(html);
            httpRes.EndRequest();
            return Task.CompletedTask;
        }
    }
}
