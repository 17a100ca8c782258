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

                            var builtDate = "4.27.278";

                            if (System.Diagnostics.Debugger.IsAttached)
                            {
                                builtDate = Guid.NewGuid().ToString();
                            }

                            _indexHtml = _indexHtml.Replace(".js\"", ".js?v=" + builtDate + "\"");
                            _indexHtml = _indexHtml.Replace(".css\"", ".css?v=" + builtDate + "\"");
                        }
                    }
                }

                return _indexHtml;
            }
        }
    }
}
