/*
 * Reads an HTML page embedded in the assembly on first access, adds a version query string to its
 * quoted .js and .css references, and keeps the result in a static field so later reads skip the
 * work.
 */
using System;
using System.IO;
using System.Reflection;

namespace Renvetec.WebInterface
{
    public class WebInterface
    {
        private static string _indexHtml;

        public static string IndexHtml
        {
            get
            {
                if (_indexHtml == null)
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    var resourceName = "Renvetec.WebInterface._index.html";
                    using (var stream = assembly.GetManifestResourceStream(resourceName)) {
                        using (var reader = new StreamReader(stream)) {
                            _indexHtml = reader.ReadToEnd();

                            var cacheToken = Renvetec.BusinessLayer.Versioning.ServerVersion.SERVER_VERSION;

                            if (System.Diagnostics.Debugger.IsAttached)
                            {
                                // Under a debugger a new GUID replaces the version token, so each
                                // run gets URLs the browser has not cached.
                                cacheToken = Guid.NewGuid().ToString();
                            }

                            // For example, "app.js" becomes "app.js?v=TOKEN"; only names ending
                            // right before a double quote match.
                            _indexHtml = _indexHtml.Replace(".js\"", ".js?v=" + cacheToken + "\"");
                            _indexHtml = _indexHtml.Replace(".css\"", ".css?v=" + cacheToken + "\"");
                        }
                    }
                }

                return _indexHtml;
            }
        }
    }
}
