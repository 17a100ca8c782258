/*
 * Sets up the ServiceStack host: it serves embedded resources and Razor pages from the web
 * interface assembly, and it installs a response filter and a request filter. It then adds the
 * /api/1.2 routes. Request types are found by reflection and filtered through the request
 * privilege dictionary. The request filter and route registration share one RequestHandlerHelper,
 * whose privilege helper supplies that dictionary.
 */
using ServiceStack;
using ServiceStack.IO;
using ServiceStack.Razor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Helpers;
using Renvetec.BusinessLayer.Requests;

namespace Renvetec.Api
{
    public static class AppHostExtension
    {

        public static void ConfigureMe(this ServiceStackHost host)
        {
            var webInterfaceType = typeof (WebInterface.WebInterface);
            host.Config.EmbeddedResourceSources.Add(webInterfaceType.Assembly);
            var page = new RazorFormat();
            page.LoadFromAssemblies.Add(webInterfaceType.Assembly);
            host.Plugins.Add(page);

            // When the client asked for XML, the third argument, which ServiceStack passes as the
            // response DTO, is serialized with XmlHelper and written directly to the stream.
            // Ending the request stops the normal serializer from writing a second body.
            host.GlobalResponseFilters.Add((req, res, requestDto) =>
            {
                if (req.ResponseContentType == "application/xml")
                {
                    res.ContentType = req.ResponseContentType;
                    string serializeToString = Renvetec.Framework.XmlHelper.Serialize(requestDto);

                    res.OutputStream.Write(serializeToString);
                    res.EndRequest();

                }
            });

            // One helper instance is captured by the filter and reused for every request, so Init
            // must run on it before IsAllowedToRequest is checked.
            RequestHandlerHelper handlerHelper = new RequestHandlerHelper();
            host.GlobalRequestFilters.Add((browser, response, arg3) =>
                {
                    try
                    {
                        // Each request gets a fresh Guid under "ID". An existing value is
                        // overwritten rather than added again, because Add would throw on a
                        // duplicate key.
                        if (!ServiceStack.RequestContext.Instance.Items.Contains("ID"))
                            ServiceStack.RequestContext.Instance.Items.Add("ID", Guid.NewGuid());
                        else
                            ServiceStack.RequestContext.Instance.Items["ID"] = Guid.NewGuid();

                        handlerHelper.Init(browser, response, arg3);
                        if (!handlerHelper.IsAllowedToRequest())
                        {
                            handlerHelper.EndRequest(403, "Invalid request");
                        }
                    }
                    catch (Exception e)
                    {
                        Framework.LogFormater.LogMessage(Framework.LogType.Error, null, null, e, new List<string> {"*** Erreur dans AppHostExtension ****"});
                        // Any failure in the check or in Init is logged and treated as a refused
                        // request, with the same 403 answer as a denied one.
                        response.StatusCode = 403;
                        response.StatusDescription = "Invalid request";
                        response.EndRequest();
                    }

                });

            try
            {
                // Unknown paths are answered by the Razor page at the root instead of the default
                // 404 page.
                host.CustomErrorHttpHandlers[System.Net.HttpStatusCode.NotFound] = new RazorHandler("/");

                Dictionary<string, RequestPrivilegeInformation> dicRestrictToSelfProviderRequests = null;
                if (handlerHelper != null && handlerHelper.requestPrivilegeHelper != null)
                    dicRestrictToSelfProviderRequests = handlerHelper.requestPrivilegeHelper.GetRequestPrivilegeDictionary();

                Assembly assembly = Assembly.GetAssembly(typeof(AuthRequest));

                foreach (var item in assembly.GetTypes())
                {
                    if (item.Name.EndsWith("Request"))
                    {
                        // Replace removes every "Request" in the name, so AuthRequest maps to
                        // /api/1.2/Auth.
                        string name = item.Name.Replace("Request", string.Empty);
                        // Without a privilege dictionary, every matching type is routed. With one,
                        // types absent from it are skipped.
                        if (dicRestrictToSelfProviderRequests != null)
                        {
                            if (!dicRestrictToSelfProviderRequests.ContainsKey(name))
                                continue;

                            // Requests that are verified and marked Private get no public route.
                            if (dicRestrictToSelfProviderRequests[name].IsVerrified
                                && dicRestrictToSelfProviderRequests[name].RequestPrivilege ==
                                    BusinessLayer.Api.RequestPrivilege.Private)
                                continue;
                        }

                        host.Routes.Add(item, "/api/1.2/" + name);
                    }
                }
                // This request gets an extra route whose path does not follow the type-name rule.
                host.Routes.Add<CodecRipAudioRequest>("/api/1.2/GetCodecRipAudio");


            }
            catch (Exception e)
            {
                // Route errors are logged and swallowed, so the host starts with whatever routes
                // were added before the failure.
                Framework.LogFormater.LogMessage(Framework.LogType.Error, null, null, e, new List<string> { "*** Erreur 2 dans AppHost***" });
            }
        
        }
    }
}
