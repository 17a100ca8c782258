/*
 * Generated Razor view for ~/default.cshtml that writes the cached page from
 * WebInterface.IndexHtml, without HTML encoding, between two line breaks.
 */
using System.CodeDom.Compiler;
using ServiceStack.Razor.Compilation.CodeTransformers;
using ServiceStack.Razor;
namespace Renvetec.WebInterface {
    [VirtualPath("~/default.cshtml"), GeneratedCode("RazorGenerator", "4.0.31.0")]
    public class __default : ServiceStack.Razor.ViewPage {
        
        #line hidden
        public __default() {
        }
        public override void Execute() {
            WriteLiteral("\r\n");

            
            #line 4 "..\..\default.cshtml"
 // Html.Raw keeps the page's markup intact, where a plain Write would encode it.
 Write(Html.Raw(WebInterface.IndexHtml));

            
            #line default
            #line hidden
            WriteLiteral("\r\n");

        }
    }
}
#pragma warning restore 1591
