/*
 * Wraps three XML documents for one series (details with episodes, actors, and banners), all
 * parsed once in the constructor, and turns them into show, episode, category and picture objects.
 * Every read goes through GetNodeValue, which yields an empty string for missing nodes, and image
 * paths go through ComposeUrl, which yields null when a path is blank. Show, actor and episode
 * objects come from an INfoFactory taken from the service locator. GetTVShow builds the show once
 * under a lock and caches it, and GetEpisode reuses that cached show for its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using Renvetec.Api.Common;
using Renvetec.Common;
using Renvetec.Common.Core;
using Renvetec.Framework;
using PictureType = Renvetec.Common.Core.PictureType;

namespace Renvetec.Plugin.TheTVDB
{
    /// <summary>
    /// Controls one picture kind in GetTVShowPictures: No skips that kind, High marks its pictures
    /// as preferred, and Normal keeps them but ranks them lower.
    /// </summary>
    enum GetPriority
    {
        High,
        Normal,
        No
    }

    class TVShowInformation
    {
        #region Fields

        /// <summary>
        /// Guards the lazy creation of _tvshow in GetTVShow; GetCategories also does its reading
        /// under this lock.
        /// </summary>
        private readonly object _lockTvShow = new object();

        private readonly String _id;

        private readonly XmlDocument _serieActorsXmlInformation = new XmlDocument();

        private readonly XmlDocument _serieImagesXmlInformation = new XmlDocument();

        private readonly XmlDocument _serieXmlInformation = new XmlDocument();

        private readonly INfoFactory _nfoFactory;
        #endregion

        #region Constructors

        /// <summary>
        /// LoadXml throws on malformed content, so construction fails unless all three strings are
        /// valid XML; the service locator must already resolve INfoFactory at this point.
        /// </summary>
        public TVShowInformation(string id, string lang, string xmlDetailsContent, string xmlActorDetailsContent, string xmlImageDetailsContent)
        {
            _id = id;
            _lang = lang;
            _serieXmlInformation.LoadXml(xmlDetailsContent);
            _serieActorsXmlInformation.LoadXml(xmlActorDetailsContent);
            _serieImagesXmlInformation.LoadXml(xmlImageDetailsContent);
            _nfoFactory = ServiceLocator.Current.GetInstance<INfoFactory>();
        }

        #endregion

        #region Properties

        public string Lang
        {
            get { return _lang; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null instead of a bare prefix when either part is blank, so a missing image path
        /// yields no URL at all.
        /// </summary>
        private static String ComposeUrl(string prefix, string suffix)
        {
            if (string.IsNullOrWhiteSpace(prefix) || string.IsNullOrWhiteSpace(suffix))
                return null;
            return prefix + suffix;
        }

        /// <summary>
        /// Returns the text of the first match, or an empty string when nothing matches. A path
        /// starting with // searches the whole owning document even when parentNode is an element,
        /// while relative paths such as Name search only that node's children.
        /// </summary>
        private static String GetNodeValue(string xPath, XmlNode parentNode)
        {
            XmlNodeList nodeList = parentNode.SelectNodes(xPath);
            if (nodeList == null || nodeList.Count == 0)
                return string.Empty;
            return nodeList[0].InnerText;
        }

        /// <summary>
        /// Splits the pipe-delimited Genre value and drops empty pieces, so |Drama|Comedy| becomes
        /// Drama and Comedy; a missing Genre gives an empty array.
        /// </summary>
        public String[] GetCategories()
        {
            string[] genres;
            lock (_lockTvShow)
            {
                var genresList = new List<string>();
                var element = GetNodeValue("//Series/Genre", _serieXmlInformation);
                if (!string.IsNullOrEmpty(element))
                {
                    var genreElements = element.Split("|".ToCharArray());
                    foreach (var genreElement in genreElements)
                    {
                        if (!string.IsNullOrEmpty(genreElement))
                            genresList.Add(genreElement);
                    }
                }
                genres = genresList.ToArray();
            }
            return genres;
        }

        /// <summary>
        /// Builds the show on the first call and returns that same instance afterwards, so any
        /// caller's changes to it are seen by every later caller.
        /// </summary>
        public ITVShow GetTVShow()
        {
            lock (_lockTvShow)
            {
                if (_tvshow != null)
                {
                    return _tvshow;
                }
                _tvshow = _nfoFactory.CreateTVShow();

                _tvshow.EpisodeGuide = GetNodeValue("//Series/Overview", _serieXmlInformation);

                //actors
                XmlNodeList actorNodeList = _serieActorsXmlInformation.SelectNodes("//Actor");
                if (actorNodeList != null && actorNodeList.Count > 0)
                {
                    foreach (XmlNode actorelement in actorNodeList)
                    {
                        // Each Actor element yields one actor; a missing Image leaves Thumb null
                        // through ComposeUrl.
                        IActor actor = _nfoFactory.CreateActor(null);
                        actor.Name = GetNodeValue("Name", actorelement);
                        actor.Role = GetNodeValue("Role", actorelement);
                        actor.Thumb = ComposeUrl("http://thetvdb.com/banners/_cache/", GetNodeValue("Image", actorelement));
                        _tvshow.AddActor(actor);
                    }
                }

                _tvshow.Premiered = GetNodeValue("//Series/FirstAired", _serieXmlInformation);
                _tvshow.Rating = GetNodeValue("//Series/Rating", _serieXmlInformation);
                _tvshow.Studio = GetNodeValue("//Series/Network", _serieXmlInformation);
                _tvshow.Title = GetNodeValue("//Series/SeriesName", _serieXmlInformation);
                _tvshow.ImdbId = GetNodeValue("//Series/IMDB_ID", _serieXmlInformation);
                _tvshow.Id = _id;
                _tvshow.Language = Lang;
                return _tvshow;
            }
        }

        /// <summary>
        /// Sorts fanart, poster and season-poster banners into four buckets by whether the language
        /// equals preferedLanguage and whether the kind's priority is High. It then concatenates
        /// them in this order: preferred language with High, other language with High, preferred
        /// language without High, then the rest, each sorted by rating descending.
        /// </summary>
        public PictureResult[] GetTVShowPictures(GetPriority getfolderPriority, GetPriority getseasonPriority, GetPriority getBackgropPriority, string preferedLanguage)
        {
            if (_serieImagesXmlInformation == null)
                return null;
            var preferedMatches = new List<PictureResult>();
            var preferedNoMatches = new List<PictureResult>();
            var notPreferedMatches = new List<PictureResult>();
            var notPreferedNoMatches = new List<PictureResult>();
            //images
            XmlNodeList imageNodeList = _serieImagesXmlInformation.SelectNodes("//Banner");
            if (imageNodeList != null)
            {
                foreach (XmlNode imageElement in imageNodeList)
                {
                    int? season = null;
                    bool isPrefered;
                    var type = GetNodeValue("BannerType", imageElement);
                    var subType = GetNodeValue("BannerType2", imageElement);
                    var language = GetNodeValue("Language", imageElement);
                    var ratingString = GetNodeValue("Rating", imageElement);
                    // A rating only counts with more than five votes, so a banner rated 7.5 from 3
                    // votes gets rating 0 and sorts with the unrated ones.
                    int ratingCount;
                    int.TryParse(GetNodeValue("RatingCount", imageElement), out ratingCount);
                    float rating = 0;
                    if (ratingCount > 5)
                        FloatHelper.TryParse(ratingString, out rating);
                    PictureType pictype;

                    // The branches are tried in order and their types exclude each other, so a
                    // banner of any other type, or of a kind whose priority is No, is skipped.
                    if (getBackgropPriority != GetPriority.No && type == "fanart")
                    {
                        pictype = PictureType.Backdrop;
                        isPrefered = getBackgropPriority == GetPriority.High;
                    }
                    else if (getfolderPriority != GetPriority.No && type == "poster")
                    {
                        pictype = PictureType.Poster;
                        isPrefered = getfolderPriority == GetPriority.High;
                    }
                    else if (getseasonPriority != GetPriority.No && type == "season" && subType == "season")
                    {
                        // XmlConvert.ToInt32 throws if the Season value is missing or not an
                        // integer, which ends the whole call.
                        season = XmlConvert.ToInt32(GetNodeValue("Season", imageElement));
                        pictype = PictureType.Poster;
                        isPrefered = getseasonPriority == GetPriority.High;
                    }
                    else
                        continue;

                    string imageUrl = ComposeUrl("http://thetvdb.com/banners/", GetNodeValue("BannerPath", imageElement));
                    string previewUrl = ComposeUrl("http://thetvdb.com/banners/_cache/", GetNodeValue("BannerPath", imageElement));

                    var picture = new PictureResult() { PictureType = pictype, Uri = imageUrl, PreviewUri = previewUrl, Rating=rating, CulturesName = new[] { language } };
                    if (season != null)
                        picture.Season = season.Value;
                    // Fanart never counts as a language match, so backdrops always land in the
                    // other-language buckets.
                    if (language == preferedLanguage && type != "fanart")
                    {
                        if (isPrefered)
                            preferedMatches.Add(picture);
                        else
                            preferedNoMatches.Add(picture);
                    }
                    else
                    {
                        if (isPrefered)
                            notPreferedMatches.Add(picture);
                        else
                            notPreferedNoMatches.Add(picture);
                    }
                }
            }
            var result = new List<PictureResult>();
            result.AddRange(preferedMatches.OrderByDescending(k => k.Rating));
            result.AddRange(notPreferedMatches.OrderByDescending(k => k.Rating));
            result.AddRange(preferedNoMatches.OrderByDescending(k => k.Rating));
            result.AddRange(notPreferedNoMatches.OrderByDescending(k => k.Rating));
            return result.ToArray();
        }

        /// <summary>
        /// Episodes come from the Episode elements of the details document; Int32.Parse throws when
        /// SeasonNumber or EpisodeNumber is empty or not numeric.
        /// </summary>
        public List<Episode> GetAllEpisodes()
        {
            if (_serieImagesXmlInformation == null)
                return null;

            var ret = new List<Episode>();

            var episodesNodeList = _serieXmlInformation.SelectNodes("//Episode");

            foreach (XmlNode episodeNode in episodesNodeList)
            {
                ret.Add(new Episode()
                {
                    EpisodeName = GetNodeValue("EpisodeName", episodeNode),
                    SeasonNumber = Int32.Parse(GetNodeValue("SeasonNumber", episodeNode)),
                    EpisodeNumber = Int32.Parse(GetNodeValue("EpisodeNumber", episodeNode))
                });
            }

            return ret;
        }

        /// <summary>
        /// Season and episode are matched as exact strings, so 1 does not match 01; the method
        /// returns null when no Episode element matches.
        /// </summary>
        public ITvEpisode GetEpisode(string season, string episode)
        {
            var episodesNodeList = _serieXmlInformation.SelectNodes("//Episode");
            if (episodesNodeList == null || episodesNodeList.Count == 0)
                return null;

            var episodeNode = episodesNodeList
                .Cast<XmlNode>()
                .Select(node => new { episodeNode = node, episodeSeason = GetNodeValue("SeasonNumber", node) })
                .Select(k => new { k, episodeNumber = GetNodeValue("EpisodeNumber", k.episodeNode) })
                .Where(k => k.k.episodeSeason == season && k.episodeNumber == episode)
                .Select(k => k.k.episodeNode)
                .FirstOrDefault();

            if (episodeNode == null)
                return null;

            // Calls GetTVShow only for the id, which builds and caches the show if that has not
            // happened yet.
            var tvshow = GetTVShow();
            var ep = _nfoFactory.CreateEpisode();
            ep.TvShowId = tvshow.Id;
            ep.Season = GetNodeValue("SeasonNumber", episodeNode);
            ep.Episode = GetNodeValue("EpisodeNumber", episodeNode);
            // Actors come from the series-level Actors list, so every episode gets the same names.
            var element = GetNodeValue("//Series/Actors", _serieXmlInformation);
            if (!string.IsNullOrEmpty(element))
            {
                var actorElements = element.Split("|".ToCharArray());
                foreach (var actorName in actorElements)
                {
                    if (!string.IsNullOrEmpty(actorName))
                    {
                        var actor = _nfoFactory.CreateActor(actorName);
                        ep.AddActor(actor);
                    }
                }
            }
            ep.Picture = ComposeUrl("http://thetvdb.com/banners/", GetNodeValue("filename", episodeNode));
            ep.Aired = GetNodeValue("FirstAired", episodeNode);
            var directorValue = GetNodeValue("Director", episodeNode);
            // Directors are split on & and trimmed, so A & B gives A and B; a missing Director
            // adds none.
            var direcctorsList = directorValue.Split(new[] { '&' });
            foreach (var directorName in direcctorsList)
            {
                if (!string.IsNullOrEmpty(directorName))
                    ep.Directors.Add(directorName.Trim());
            }
            ep.Plot = GetNodeValue("Overview", episodeNode);
            decimal rat;
            DecimalHelper.TryParse(GetNodeValue("Rating", episodeNode),out rat);
            ep.Rating10 = rat;
            ep.Title = GetNodeValue("EpisodeName", episodeNode);
            return ep;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Set only in the constructor and exposed through Lang.
        /// </summary>
        private string _lang;

        /// <summary>
        /// Cache filled by GetTVShow, and null until its first call.
        /// </summary>
        private ITVShow _tvshow;

        #endregion
    }
}
