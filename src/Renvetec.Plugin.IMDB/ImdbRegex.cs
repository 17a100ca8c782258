using System.Collections.Generic;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.BusinessLayer.Api;
using Renvetec.Common;

namespace Renvetec.Plugin.IMDB
{
    /// <summary>
    /// The expressions that read the details of a title from its IMDb page, given by the cloud (in the order
    /// title, rating, release, runtime, actors, directors, plot) so that they follow the changes of the page.
    /// Without them, nothing is read.
    /// </summary>
    public class ImdbRegex
    {
        /// <summary>
        /// A pattern that can never match. A missing expression then reads nothing instead of
        /// failing when the Regex is built.
        /// </summary>
        private const string NoMatch = "(?!)";
        private static ImdbRegex _instance;

        public static ImdbRegex Instance
        {
            // Loaded from the cloud on first use and kept for the life of the process. A failed
            // load is kept too, with every expression set to NoMatch.
            get { return _instance ?? (_instance = Load()); }
        }

        public string TitleRegex { get; private set; }
        public string RatingRegex { get; private set; }
        public string ReleaseRegex { get; private set; }
        public string RuntimeRegex { get; private set; }
        public string ActorRegex { get; private set; }
        public string DirectorRegex { get; private set; }
        public string PlotRegex { get; private set; }

        private static ImdbRegex Load()
        {
            var result = new RenvetecClient().GetImdbRegex(new GetImdbRegexRequest { ApiKey = ApiKeys.LocalServer });
            var regex = result != null && result.ErrorCode == ErrorCode.Success && result.Regex != null ? result.Regex : new List<string>();
            // Missing and empty entries become NoMatch. A list of five gives runtime and title but
            // no directors or plot.
            string Get(int index) => index < regex.Count && !string.IsNullOrEmpty(regex[index]) ? regex[index] : NoMatch;

            var imdbRegex = new ImdbRegex
            {
                TitleRegex = Get(0),
                RatingRegex = Get(1),
                ReleaseRegex = Get(2),
                RuntimeRegex = Get(3),
                ActorRegex = Get(4),
                DirectorRegex = Get(5),
                PlotRegex = Get(6)
            };
            return imdbRegex;
        }
    }
}
