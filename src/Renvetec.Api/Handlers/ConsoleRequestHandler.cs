/*
 * Serves a small HTML admin console. Get reads a command from the request, matches it without
 * regard to case and runs it. The output is wrapped by Pre and ToHtml into a page body. The help
 * listing is rendered from the command dictionary filled in the constructor.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.Practices.ServiceLocation;
using ServiceStack;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer;
using Renvetec.BusinessLayer.Cloud;
using Renvetec.Common;
using Renvetec.Api.Common.UdpMessage;

namespace Renvetec.Api.Handlers
{
    public class ConsoleRequestHandler
    {
        /// <summary>
        /// Maps the command name used in the link's query string to the description shown as the
        /// link text.
        /// </summary>
        private readonly Dictionary<string, string> _listCommands = new Dictionary<string, string>(); 

        public ConsoleRequestHandler()
        {
            _listCommands.Add("help", "Return list of all commands");
            _listCommands.Add("activeLog", "set true logs about APIs");
            _listCommands.Add("desactivelog", "set false logs about APIs");
            _listCommands.Add("getLogs", "retrieve all logs of the server");
            _listCommands.Add("restartvm", "Restart the Virtual Machine");
            _listCommands.Add("updateCollections", "update all collections without migrate them");
        }

        public HttpResult Get(ConsoleRequest consoleRequest)
        {
            // A null or empty command shows the help list.
            if (string.IsNullOrEmpty(consoleRequest.Command))
            {
                return ToHtml(Pre(Help()));
            }
            // Lower-casing lets "updateCollections" or "restartVM" match these lowercase cases.
            // Listed commands without a case here, such as getLogs, fall through to an empty
            // HttpResult.
            switch (consoleRequest.Command.ToLower())
            {
                case "restartvm":
                    return ToHtml(Pre(Help() + Pre(RestartVM())));
                case "updatecollections":
                    return ToHtml(Pre(Pre(Help() + UpdateCollections())));
                case "help":
                    return ToHtml(Pre(Help()));
            }
            return new HttpResult();
        }

        private string UpdateCollections()
        {
            // Runs only when the server runtime is a Worker; on any other runtime it returns the
            // message text instead.
            if (RenvetecController.ServerRuntimeType != ServerRuntimeType.Worker) return "Bad command. Work only with a Cloud Worker";

            try
            {
                var cloudServiceHelper = ServiceLocator.Current.GetInstance<ICloudServiceHelper>();

                var response = cloudServiceHelper.DownloadBlobsAndUpdateThemIfNecessary();

                return string.Format("<p>Downloading blobs and updating them.</p><p>{0}</p>", response);
            }
            catch (System.Exception e)
            {
                // The exception text is returned into the page rather than rethrown.
                return e.ToString();
            }
        }

        private string RestartVM()
        {
            // Launches shutdown.exe with the restart switch and returns at once without waiting
            // for it.
            Process.Start("shutdown.exe", "-r");
            return "restarted";
        }

        private HttpResult ToHtml(string result)
        {
            var html = new StringBuilder();
            html.Append("<html>");
            html.Append("<body>");
            html.Append(result);
            html.Append("</body>");
            html.Append("</html>");

            return new HttpResult(html.ToString(), "text/html");
            
        }

        private string Pre(string result)
        {
            var sb = new StringBuilder();
            sb.Append("<pre>");
            sb.Append(result);
            sb.Append("</pre>");
            return sb.ToString();
        }

        private string Help()
        {
            var sb = new StringBuilder();
            sb.Append("<ul>");
            foreach (var command in _listCommands)
            {
                // Each link calls the Console endpoint again with ApiKeys.Admin as the ApiKey and
                // the dictionary key as the command.
                sb.AppendFormat("<li><a href=\"/api/1.2/Console?ApiKey={0}&command={1}\">{2}</a></li>",
                                ApiKeys.Admin,
                                command.Key,
                                command.Value);
            }
            sb.Append("</ul>");
            return sb.ToString();
        }
    }
}
