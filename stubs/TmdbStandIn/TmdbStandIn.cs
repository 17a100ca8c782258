// Stand-in for TMDB's web API (The Movie Database, API v3 and its picture server): a small HTTP server on loopback
// that answers the calls Renvetec.Plugin.TMDB.TmdbScraper makes, from a JSON catalogue file, for tests and tries.
//
// Calls answered (GET, answers shaped as TMDB's; an optional leading "3/" is accepted):
//   search/movie?query=&year=&primary_release_year=&include_adult=&language=&page=
//   search/tv?query=&first_air_date_year=&language=&page=
//   movie/{id}?language=&append_to_response=credits,images,release_dates,external_ids   movie/{id}/{credits|images|release_dates|external_ids}
//   tv/{id}?language=&append_to_response=credits,images,external_ids                    tv/{id}/{credits|images|external_ids|videos}
//   tv/{id}/season/{n}[?append_to_response=images]   tv/{id}/season/{n}/images
//   tv/{id}/season/{n}/episode/{m}[?append_to_response=images]   tv/{id}/season/{n}/episode/{m}/images
//   collection/{id}?language=   collection/{id}/images
//   find/{external id}?external_source=imdb_id|tvdb_id
//   images/{size}/{file path}: the bytes of a picture (TmdbImageUrl = "{base}images/")
// and, from the same catalogue, the two IMDb web pages that Renvetec.Plugin.IMDB.ImdbScraper reads (ImdbUrl = "{base}imdb/"):
//   imdb/find?q={title}[ ({year})]: the movies whose title matches, in rows "tr.findResult odd|even"
//   imdb/title/{imdb_id}/: a movie's page, whose fields the expressions ImdbRegex (given by the cloud stand-in) read
// Images calls take include_image_language (e.g. "fr,en,null"), else language, else give every picture.
// When the catalogue has an "api_key", every API call must carry it (api_key=... or "Authorization: Bearer ..."), else 401.
//
// Catalogue (JSON):
// {
//   "api_key": null,
//   "genres": [ { "id": 28, "name": "Action" } ],
//   "movies": [ { "id", "imdb_id", "title", "original_title", "original_language", "overview", "release_date": "yyyy-MM-dd",
//                 "runtime", "vote_average", "vote_count", "popularity", "adult", "genre_ids": [..], "collection_id",
//                 "posters": [image], "backdrops": [image], "cast": [ { "id", "name", "character", "profile_path" } ],
//                 "crew": [ { "id", "name", "job", "department" } ],
//                 "release_dates": [ { "iso_3166_1", "release_date": "yyyy-MM-dd", "type": 3, "certification" } ],
//                 "translations": { "fr": { "title", "overview" } },
//                 "videos": [ { "id", "iso_639_1", "key", "name", "site": "YouTube", "size", "type": "Trailer" } ] } ],
//   "collections": [ { "id", "name", "overview", "posters", "backdrops", "translations": { "fr": { "name", "overview" } } } ],
//   "tv": [ { "id", "imdb_id", "tvdb_id", "name", "original_name", "original_language", "overview", "first_air_date", "status",
//             "vote_average", "vote_count", "popularity", "genre_ids", "networks": [ { "id", "name" } ], "posters", "backdrops",
//             "cast", "translations": { "fr": { "name", "overview" } }, "videos",
//             "seasons": [ { "season_number", "id", "name", "overview", "air_date", "posters", "translations",
//                            "episodes": [ { "episode_number", "id", "name", "overview", "air_date", "production_code", "runtime",
//                                            "vote_average", "vote_count", "stills", "crew", "guest_stars", "translations" } ] } ] } ],
//   "images": { "/file.png": "<base64 of the bytes>" or "file:relative/path/from/the/catalogue.png" }
// }
// image = { "file_path": "/file.png", "iso_639_1": "en" or null, "vote_average", "vote_count" } (width and height are read from
// the PNG, JPEG or GIF bytes when not given). poster_path / backdrop_path / still_path are the first picture in the asked
// language, else the first one, unless the item gives them. The untranslated fields are the English (en-US) ones: in another
// language without translation, titles and names stay English and overviews are empty, as TMDB does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Renvetec.StandIns
{
    public sealed class TmdbStandIn : IDisposable
    {
        private const int PageSize = 20;
        private const int MaxPage = 500;

        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly object _sync = new object();
        private readonly JsonObject _catalogue;
        private readonly Dictionary<string, byte[]> _images = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        private readonly ConcurrentQueue<string> _requests = new ConcurrentQueue<string>();
        private readonly string _apiKey;
        private HttpListener _listener;
        private Task _loop;

        /// <summary>
        /// Reads the catalogue (see the top of this file); throws when it cannot be read
        /// </summary>
        public TmdbStandIn(string cataloguePath)
        {
            if (cataloguePath == null)
                throw new ArgumentNullException(nameof(cataloguePath));
            _catalogue = JsonNode.Parse(File.ReadAllText(cataloguePath), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }) as JsonObject
                ?? throw new InvalidDataException("The TMDB catalogue must be a JSON object: " + cataloguePath);
            _apiKey = Str(_catalogue, "api_key");

            var folder = Path.GetDirectoryName(Path.GetFullPath(cataloguePath));
            if (_catalogue["images"] is JsonObject images)
            {
                foreach (var image in images)
                {
                    var value = image.Value?.GetValue<string>() ?? "";
                    var bytes = value.StartsWith("file:", StringComparison.Ordinal)
                        ? File.ReadAllBytes(Path.Combine(folder, value.Substring("file:".Length)))
                        : Convert.FromBase64String(value);
                    _images[FilePath(image.Key)] = bytes;
                }
            }
        }

        /// <summary>Address of the API once started ("http://127.0.0.1:{port}/"): TmdbApiUrl</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Address of the pictures once started: TmdbImageUrl</summary>
        public string ImageBaseUrl => BaseUrl == null ? null : BaseUrl + "images/";

        /// <summary>The calls received, as "GET /path?query" (without the api_key)</summary>
        public IReadOnlyList<string> Requests => _requests.ToArray();

        /// <summary>
        /// Listens on http://127.0.0.1:{port}/ (port 0: a free port) and returns that base address
        /// </summary>
        public string Start(int port)
        {
            if (_listener != null)
                throw new InvalidOperationException("The TMDB stand-in is already started on " + BaseUrl);

            for (var attempt = 0; ; attempt++)
            {
                var chosen = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                var prefix = string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", chosen);
                listener.Prefixes.Add(prefix);
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    // Taken between the probe and the start: try another one
                    listener.Close();
                    continue;
                }
                _listener = listener;
                BaseUrl = prefix;
                _loop = Task.Run(() => Loop(listener));
                return BaseUrl;
            }
        }

        public void Dispose()
        {
            var listener = _listener;
            _listener = null;
            if (listener == null)
                return;
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                _loop?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
        }

        #region HTTP

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Loop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var answer = Answer(context.Request);
                response.StatusCode = answer.Status;
                response.ContentType = answer.ContentType;
                response.ContentLength64 = answer.Body.Length;
                response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
            }
            catch (Exception e)
            {
                try
                {
                    var body = Encoding.UTF8.GetBytes(Error(500, 11, "Internal error: " + e.Message).ToJsonString(WriteOptions));
                    response.StatusCode = 500;
                    response.ContentType = "application/json;charset=utf-8";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception)
                {
                    // The client went away
                }
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private sealed class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json;charset=utf-8";
            public byte[] Body;
        }

        private Reply Answer(HttpListenerRequest request)
        {
            var query = ParseQuery(request.Url.Query);
            var segments = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToList();
            if (segments.Count > 0 && segments[0] == "3")
                segments.RemoveAt(0);

            _requests.Enqueue(request.HttpMethod + " /" + string.Join("/", segments)
                + (query.Count(k => k.Key != "api_key") > 0 ? "?" + string.Join("&", query.Where(k => k.Key != "api_key").Select(k => k.Key + "=" + k.Value)) : ""));

            if (request.HttpMethod != "GET")
                return Json(Error(405, 3, "Invalid format: This service doesn't exist in that format."));

            if (segments.Count >= 3 && segments[0] == "images")
                return Picture(segments[1], "/" + string.Join("/", segments.Skip(2)));
            if (segments.Count >= 2 && segments[0] == "imdb")
                lock (_sync)
                    return Imdb(segments, query);

            if (!string.IsNullOrEmpty(_apiKey))
            {
                string key;
                var authorization = request.Headers["Authorization"];
                // Here the bearer value must equal api_key itself. TMDB takes its separate read
                // access token in that header, not the v3 key.
                var given = query.TryGetValue("api_key", out key) ? key
                    : authorization != null && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : null;
                if (given != _apiKey)
                    return Json(Error(401, 7, "Invalid API key: You must be granted a valid key."));
            }

            JsonObject answer;
            lock (_sync)
                answer = Route(segments, query);
            return Json(answer ?? Error(404, 34, "The resource you requested could not be found."));
        }

        private static Reply Json(JsonObject node)
        {
            var status = 200;
            if (node["success"] is JsonValue success && success.GetValue<bool>() == false && node["__status"] != null)
            {
                status = node["__status"].GetValue<int>();
                node.Remove("__status");
            }
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(node.ToJsonString(WriteOptions)) };
        }

        private static JsonObject Error(int httpStatus, int code, string message)
        {
            return new JsonObject
            {
                ["success"] = false,
                ["status_code"] = code,
                ["status_message"] = message,
                ["__status"] = httpStatus
            };
        }

        private static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            foreach (var pair in (query ?? "").TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equal = pair.IndexOf('=');
                var name = Uri.UnescapeDataString((equal < 0 ? pair : pair.Substring(0, equal)).Replace('+', ' '));
                var value = equal < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equal + 1).Replace('+', ' '));
                result[name] = value;
            }
            return result;
        }

        #endregion

        #region Routes

        private JsonObject Route(List<string> s, Dictionary<string, string> q)
        {
            string language;
            q.TryGetValue("language", out language);
            language = string.IsNullOrWhiteSpace(language) ? null : language.Trim();

            switch (s.Count > 0 ? s[0] : null)
            {
                case "search" when s.Count == 2 && s[1] == "movie":
                    return SearchMovies(q, language);
                case "search" when s.Count == 2 && s[1] == "tv":
                    return SearchTvShows(q, language);
                case "find" when s.Count == 2:
                    return Find(s[1], q, language);
                case "movie" when s.Count >= 2:
                {
                    var movie = ById(Items("movies"), s[1]);
                    if (movie == null)
                        return null;
                    if (s.Count == 2)
                        return Appended(MovieDetails(movie, language), movie, q, language, "credits", "images", "release_dates", "external_ids");
                    return s.Count == 3 ? Part(movie, s[2], q, language, "credits", "images", "release_dates", "external_ids", "videos") : null;
                }
                case "tv" when s.Count >= 2:
                {
                    var show = ById(Items("tv"), s[1]);
                    if (show == null)
                        return null;
                    if (s.Count == 2)
                        return Appended(TvDetails(show, language), show, q, language, "credits", "images", "external_ids");
                    if (s.Count == 3)
                        return Part(show, s[2], q, language, "credits", "images", "external_ids", "videos");
                    if (s[2] != "season")
                        return null;
                    var season = Arr(show, "seasons").OfType<JsonObject>().FirstOrDefault(k => Int(k, "season_number")?.ToString(CultureInfo.InvariantCulture) == s[3]);
                    if (season == null)
                        return null;
                    if (s.Count == 4)
                        return Appended(SeasonDetails(show, season, language), season, q, language, "images");
                    if (s.Count == 5)
                        return Part(season, s[4], q, language, "images");
                    if (s[4] != "episode" || s.Count > 7)
                        return null;
                    var episode = Arr(season, "episodes").OfType<JsonObject>().FirstOrDefault(k => Int(k, "episode_number")?.ToString(CultureInfo.InvariantCulture) == s[5]);
                    if (episode == null)
                        return null;
                    if (s.Count == 6)
                        return Appended(Episode(show, season, episode, language), episode, q, language, "images");
                    return Part(episode, s[6], q, language, "images");
                }
                case "collection" when s.Count == 2 || s.Count == 3:
                {
                    var collection = ById(Items("collections"), s[1]);
                    if (collection == null)
                        return null;
                    if (s.Count == 2)
                        return Appended(CollectionDetails(collection, language), collection, q, language, "images");
                    return Part(collection, s[2], q, language, "images");
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// The details with the parts named in append_to_response (those this item has)
        /// </summary>
        private JsonObject Appended(JsonObject details, JsonObject item, Dictionary<string, string> q, string language, params string[] parts)
        {
            string append;
            if (!q.TryGetValue("append_to_response", out append))
                return details;
            foreach (var name in append.Split(',').Select(k => k.Trim()).Where(k => parts.Contains(k)).Distinct())
            {
                var part = PartOf(item, name, q, language);
                part.Remove("id");
                details[name] = part;
            }
            return details;
        }

        /// <summary>
        /// A part asked alone (movie/{id}/credits...): the same object with the item's id
        /// </summary>
        private JsonObject Part(JsonObject item, string name, Dictionary<string, string> q, string language, params string[] parts)
        {
            if (!parts.Contains(name))
                return null;
            var part = PartOf(item, name, q, language);
            var result = new JsonObject { ["id"] = Int(item, "id") };
            foreach (var field in part.ToList())
            {
                part.Remove(field.Key);
                if (field.Key != "id")
                    result[field.Key] = field.Value;
            }
            return result;
        }

        private JsonObject PartOf(JsonObject item, string name, Dictionary<string, string> q, string language)
        {
            switch (name)
            {
                case "credits":
                    return new JsonObject
                    {
                        ["cast"] = new JsonArray(Arr(item, "cast").OfType<JsonObject>().Select((k, i) => (JsonNode)Person(k, i, true)).ToArray()),
                        ["crew"] = new JsonArray(Arr(item, "crew").OfType<JsonObject>().Select((k, i) => (JsonNode)Person(k, i, false)).ToArray())
                    };
                case "images":
                {
                    var result = new JsonObject();
                    if (item["stills"] != null || item["episode_number"] != null)
                    {
                        result["stills"] = Images(item, "stills", q, language);
                        return result;
                    }
                    if (item["season_number"] == null)
                        result["backdrops"] = Images(item, "backdrops", q, language);
                    // logos is always an empty list here, where TMDB lists the movie's or show's
                    // logo pictures.
                    if (Items("movies").Contains(item) || Items("tv").Contains(item))
                        result["logos"] = new JsonArray();
                    result["posters"] = Images(item, "posters", q, language);
                    return result;
                }
                case "videos":
                {
                    // include_video_language: the languages kept besides the asked one ("null" for the videos without one)
                    var languages = new[] { language }.Concat((q.TryGetValue("include_video_language", out var include) ? include : "").Split(','))
                        .Select(k => k.Split('-')[0]).ToArray();
                    return new JsonObject
                    {
                        ["results"] = new JsonArray(Arr(item, "videos").OfType<JsonObject>()
                            .Where(k => languages.Contains(Str(k, "iso_639_1") ?? "null"))
                            .Select(k => k.DeepClone()).ToArray())
                    };
                }
                case "release_dates":
                    // descriptors, note and iso_639_1 are always empty here, where TMDB fills them
                    // when it knows them.
                    return new JsonObject
                    {
                        ["results"] = new JsonArray(Arr(item, "release_dates").OfType<JsonObject>()
                            .GroupBy(k => Str(k, "iso_3166_1") ?? "")
                            .Select(g => (JsonNode)new JsonObject
                            {
                                ["iso_3166_1"] = g.Key,
                                ["release_dates"] = new JsonArray(g.Select(d => (JsonNode)new JsonObject
                                {
                                    ["certification"] = Str(d, "certification") ?? "",
                                    ["descriptors"] = new JsonArray(),
                                    ["iso_639_1"] = "",
                                    ["note"] = "",
                                    ["release_date"] = DateTimeText(Str(d, "release_date")),
                                    ["type"] = Int(d, "type") ?? 3
                                }).ToArray())
                            }).ToArray())
                    };
                case "external_ids":
                {
                    var result = new JsonObject { ["imdb_id"] = Str(item, "imdb_id") };
                    if (item["tvdb_id"] != null || Items("tv").Contains(item))
                        result["tvdb_id"] = Int(item, "tvdb_id");
                    return result;
                }
                default:
                    return new JsonObject();
            }
        }

        #endregion

        #region Search and find

        private JsonObject SearchMovies(Dictionary<string, string> q, string language)
        {
            int page;
            var pageError = Page(q, out page);
            if (pageError != null)
                return pageError;

            string text, year, primaryYear, adult;
            q.TryGetValue("query", out text);
            q.TryGetValue("year", out year);
            q.TryGetValue("primary_release_year", out primaryYear);
            var includeAdult = q.TryGetValue("include_adult", out adult) && adult.Equals("true", StringComparison.OrdinalIgnoreCase);

            var found = Items("movies")
                .Where(m => includeAdult || Bool(m, "adult") != true)
                .Where(m => string.IsNullOrWhiteSpace(primaryYear) || YearOf(Str(m, "release_date")) == primaryYear.Trim())
                .Where(m => string.IsNullOrWhiteSpace(year) || YearOf(Str(m, "release_date")) == year.Trim()
                    || Arr(m, "release_dates").OfType<JsonObject>().Any(d => YearOf(Str(d, "release_date")) == year.Trim()))
                .Select(m => new { m, score = Score(text, Titles(m, "title", "original_title")) })
                .Where(k => k.score > 0)
                .OrderByDescending(k => k.score).ThenByDescending(k => Num(k.m, "popularity") ?? 0).ThenBy(k => Int(k.m, "id"))
                .Select(k => k.m).ToList();
            return Paged(found, page, m => MovieListItem(m, language));
        }

        private JsonObject SearchTvShows(Dictionary<string, string> q, string language)
        {
            int page;
            var pageError = Page(q, out page);
            if (pageError != null)
                return pageError;

            string text, year;
            q.TryGetValue("query", out text);
            q.TryGetValue("first_air_date_year", out year);

            var found = Items("tv")
                .Where(t => string.IsNullOrWhiteSpace(year) || YearOf(Str(t, "first_air_date")) == year.Trim())
                .Select(t => new { t, score = Score(text, Titles(t, "name", "original_name")) })
                .Where(k => k.score > 0)
                .OrderByDescending(k => k.score).ThenByDescending(k => Num(k.t, "popularity") ?? 0).ThenBy(k => Int(k.t, "id"))
                .Select(k => k.t).ToList();
            return Paged(found, page, t => TvListItem(t, language));
        }

        private JsonObject Find(string externalId, Dictionary<string, string> q, string language)
        {
            string source;
            q.TryGetValue("external_source", out source);
            Func<JsonObject, bool> match;
            switch (source)
            {
                case "imdb_id":
                    match = k => string.Equals(Str(k, "imdb_id"), externalId, StringComparison.OrdinalIgnoreCase);
                    break;
                case "tvdb_id":
                    match = k => Int(k, "tvdb_id")?.ToString(CultureInfo.InvariantCulture) == externalId;
                    break;
                // Only imdb_id and tvdb_id are understood here. Other sources TMDB accepts, such
                // as wikidata_id, get a 400 answer.
                default:
                    return Error(400, 5, "Invalid parameters: Your request parameters are incorrect.");
            }
            // person_results, tv_episode_results and tv_season_results are always empty here. TMDB
            // fills them when the external id belongs to a person, an episode or a season.
            return new JsonObject
            {
                ["movie_results"] = new JsonArray(Items("movies").Where(match).Select(m => (JsonNode)MovieListItem(m, language)).ToArray()),
                ["person_results"] = new JsonArray(),
                ["tv_results"] = new JsonArray(Items("tv").Where(match).Select(t => (JsonNode)TvListItem(t, language)).ToArray()),
                ["tv_episode_results"] = new JsonArray(),
                ["tv_season_results"] = new JsonArray()
            };
        }

        private static JsonObject Page(Dictionary<string, string> q, out int page)
        {
            page = 1;
            string text;
            if (q.TryGetValue("page", out text) && (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out page) || page < 1 || page > MaxPage))
                return Error(400, 22, "Invalid page: Pages start at 1 and max at 500. They are expected to be an integer.");
            return null;
        }

        private static JsonObject Paged(List<JsonObject> found, int page, Func<JsonObject, JsonObject> item)
        {
            return new JsonObject
            {
                ["page"] = page,
                ["results"] = new JsonArray(found.Skip((page - 1) * PageSize).Take(PageSize).Select(k => (JsonNode)item(k)).ToArray()),
                ["total_pages"] = Math.Max(1, (found.Count + PageSize - 1) / PageSize),
                ["total_results"] = found.Count
            };
        }

        /// <summary>
        /// How well a search text matches the titles: 3 same title, 2 title starting with it, 1 every word found, 0 no match
        /// </summary>
        private static int Score(string text, IEnumerable<string> titles)
        {
            var wanted = Normalize(text);
            if (wanted.Length == 0)
                return 0;
            var words = wanted.Split(' ');
            var best = 0;
            foreach (var title in titles.Select(Normalize).Where(k => k.Length > 0))
            {
                var titleWords = title.Split(' ');
                if (title == wanted)
                    best = Math.Max(best, 3);
                else if (title.StartsWith(wanted, StringComparison.Ordinal))
                    best = Math.Max(best, 2);
                else if (title.Contains(wanted) || words.All(w => titleWords.Any(t => t.StartsWith(w, StringComparison.Ordinal))))
                    best = Math.Max(best, 1);
            }
            return best;
        }

        /// <summary>
        /// Lower case, no accents, words separated by one space
        /// </summary>
        private static string Normalize(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "";
            var builder = new StringBuilder();
            foreach (var c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                builder.Append(char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : ' ');
            }
            return string.Join(" ", builder.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// The titles a search looks at: the English ones, the original one and every translation
        /// </summary>
        private static IEnumerable<string> Titles(JsonObject item, string titleField, string originalField)
        {
            yield return Str(item, titleField);
            yield return Str(item, originalField);
            if (item["translations"] is JsonObject translations)
            {
                foreach (var translation in translations)
                {
                    if (translation.Value is JsonObject t)
                        yield return Str(t, titleField);
                }
            }
        }

        #endregion

        #region Answers

        private JsonObject MovieListItem(JsonObject movie, string language)
        {
            return new JsonObject
            {
                ["adult"] = Bool(movie, "adult") ?? false,
                ["backdrop_path"] = MainPicture(movie, "backdrop_path", "backdrops", language),
                ["genre_ids"] = new JsonArray(Arr(movie, "genre_ids").Select(k => (JsonNode)JsonValue.Create(Int(k) ?? 0)).ToArray()),
                ["id"] = Int(movie, "id"),
                ["original_language"] = Str(movie, "original_language") ?? "en",
                ["original_title"] = Str(movie, "original_title") ?? Str(movie, "title"),
                ["overview"] = Localized(movie, "overview", language),
                ["popularity"] = Num(movie, "popularity") ?? 0,
                ["poster_path"] = MainPicture(movie, "poster_path", "posters", language),
                ["release_date"] = Str(movie, "release_date") ?? "",
                ["title"] = Localized(movie, "title", language),
                ["video"] = false,
                ["vote_average"] = Num(movie, "vote_average") ?? 0,
                ["vote_count"] = Int(movie, "vote_count") ?? 0
            };
        }

        /// <summary>The list item of the movie, with the fields of its details instead of genre_ids</summary>
        private JsonObject MovieDetails(JsonObject movie, string language)
        {
            JsonNode collection = null;
            var collectionItem = ById(Items("collections"), Int(movie, "collection_id")?.ToString(CultureInfo.InvariantCulture));
            if (collectionItem != null)
            {
                collection = new JsonObject
                {
                    ["id"] = Int(collectionItem, "id"),
                    ["name"] = Localized(collectionItem, "name", language),
                    ["poster_path"] = MainPicture(collectionItem, "poster_path", "posters", language),
                    ["backdrop_path"] = MainPicture(collectionItem, "backdrop_path", "backdrops", language)
                };
            }
            var result = MovieListItem(movie, language);
            result.Remove("genre_ids");
            result["belongs_to_collection"] = collection;
            // budget, revenue, homepage and tagline are fixed values here, where TMDB gives each
            // movie's own.
            result["budget"] = 0;
            result["genres"] = Genres(movie);
            result["homepage"] = "";
            result["imdb_id"] = Str(movie, "imdb_id");
            result["revenue"] = 0;
            result["runtime"] = Int(movie, "runtime") ?? 0;
            result["status"] = Str(movie, "status") ?? "Released";
            result["tagline"] = "";
            return result;
        }

        private JsonObject TvListItem(JsonObject show, string language)
        {
            // adult is always false and origin_country always empty here, where TMDB gives each
            // show's own values.
            return new JsonObject
            {
                ["adult"] = false,
                ["backdrop_path"] = MainPicture(show, "backdrop_path", "backdrops", language),
                ["genre_ids"] = new JsonArray(Arr(show, "genre_ids").Select(k => (JsonNode)JsonValue.Create(Int(k) ?? 0)).ToArray()),
                ["id"] = Int(show, "id"),
                ["origin_country"] = new JsonArray(),
                ["original_language"] = Str(show, "original_language") ?? "en",
                ["original_name"] = Str(show, "original_name") ?? Str(show, "name"),
                ["overview"] = Localized(show, "overview", language),
                ["popularity"] = Num(show, "popularity") ?? 0,
                ["poster_path"] = MainPicture(show, "poster_path", "posters", language),
                ["first_air_date"] = Str(show, "first_air_date") ?? "",
                ["name"] = Localized(show, "name", language),
                ["vote_average"] = Num(show, "vote_average") ?? 0,
                ["vote_count"] = Int(show, "vote_count") ?? 0
            };
        }

        /// <summary>The list item of the TV show, with the fields of its details instead of genre_ids</summary>
        private JsonObject TvDetails(JsonObject show, string language)
        {
            var seasons = Arr(show, "seasons").OfType<JsonObject>().OrderBy(k => Int(k, "season_number") ?? 0).ToList();
            var airDates = seasons.SelectMany(k => Arr(k, "episodes").OfType<JsonObject>()).Select(k => Str(k, "air_date")).Where(k => !string.IsNullOrEmpty(k)).OrderBy(k => k, StringComparer.Ordinal).ToList();
            var result = TvListItem(show, language);
            result.Remove("genre_ids");
            // created_by and episode_run_time are always empty here, where TMDB gives the show's
            // creators and run times.
            result["created_by"] = new JsonArray();
            result["episode_run_time"] = new JsonArray();
            result["genres"] = Genres(show);
            result["homepage"] = "";
            result["in_production"] = Str(show, "status") == "Returning Series";
            result["languages"] = new JsonArray(JsonValue.Create(Str(show, "original_language") ?? "en"));
            result["last_air_date"] = airDates.LastOrDefault() ?? Str(show, "first_air_date");
            result["networks"] = new JsonArray(Arr(show, "networks").OfType<JsonObject>().Select(k => (JsonNode)new JsonObject
            {
                ["id"] = Int(k, "id"),
                ["logo_path"] = Str(k, "logo_path"),
                ["name"] = Str(k, "name"),
                ["origin_country"] = Str(k, "origin_country") ?? ""
            }).ToArray());
            result["number_of_episodes"] = seasons.Where(k => Int(k, "season_number") > 0).Sum(k => Arr(k, "episodes").Count);
            result["number_of_seasons"] = seasons.Count(k => Int(k, "season_number") > 0);
            result["seasons"] = new JsonArray(seasons.Select(k => (JsonNode)new JsonObject
            {
                ["air_date"] = Str(k, "air_date"),
                ["episode_count"] = Arr(k, "episodes").Count,
                ["id"] = Int(k, "id"),
                ["name"] = Localized(k, "name", language) ?? "Season " + Int(k, "season_number"),
                ["overview"] = Localized(k, "overview", language),
                ["poster_path"] = MainPicture(k, "poster_path", "posters", language),
                ["season_number"] = Int(k, "season_number"),
                ["vote_average"] = Num(k, "vote_average") ?? 0
            }).ToArray());
            result["status"] = Str(show, "status") ?? "Ended";
            // type is always Scripted here, where TMDB gives each show's own type, such as Reality
            // or Documentary.
            result["type"] = "Scripted";
            return result;
        }

        private JsonObject SeasonDetails(JsonObject show, JsonObject season, string language)
        {
            // _id here is the show id times 1000 plus the season number, written as 24 hex digits,
            // rather than TMDB's own stored value.
            return new JsonObject
            {
                ["_id"] = ((Int(show, "id") ?? 0) * 1000L + (Int(season, "season_number") ?? 0)).ToString("x24", CultureInfo.InvariantCulture),
                ["air_date"] = Str(season, "air_date"),
                ["episodes"] = new JsonArray(Arr(season, "episodes").OfType<JsonObject>().OrderBy(k => Int(k, "episode_number") ?? 0)
                    .Select(k => (JsonNode)Episode(show, season, k, language)).ToArray()),
                ["name"] = Localized(season, "name", language) ?? "Season " + Int(season, "season_number"),
                ["overview"] = Localized(season, "overview", language),
                ["id"] = Int(season, "id"),
                ["poster_path"] = MainPicture(season, "poster_path", "posters", language),
                ["season_number"] = Int(season, "season_number"),
                ["vote_average"] = Num(season, "vote_average") ?? 0
            };
        }

        private JsonObject Episode(JsonObject show, JsonObject season, JsonObject episode, string language)
        {
            // episode_type is always standard here, where TMDB also marks episodes such as finales
            // with other values.
            return new JsonObject
            {
                ["air_date"] = Str(episode, "air_date"),
                ["episode_number"] = Int(episode, "episode_number"),
                ["episode_type"] = "standard",
                ["id"] = Int(episode, "id"),
                ["name"] = Localized(episode, "name", language),
                ["overview"] = Localized(episode, "overview", language),
                ["production_code"] = Str(episode, "production_code") ?? "",
                ["runtime"] = Int(episode, "runtime"),
                ["season_number"] = Int(season, "season_number"),
                ["show_id"] = Int(show, "id"),
                ["still_path"] = MainPicture(episode, "still_path", "stills", language),
                ["vote_average"] = Num(episode, "vote_average") ?? 0,
                ["vote_count"] = Int(episode, "vote_count") ?? 0,
                ["crew"] = new JsonArray(Arr(episode, "crew").OfType<JsonObject>().Select((k, i) => (JsonNode)Person(k, i, false)).ToArray()),
                ["guest_stars"] = new JsonArray(Arr(episode, "guest_stars").OfType<JsonObject>().Select((k, i) => (JsonNode)Person(k, i, true)).ToArray())
            };
        }

        private JsonObject CollectionDetails(JsonObject collection, string language)
        {
            var id = Int(collection, "id");
            var parts = Items("movies").Where(m => Int(m, "collection_id") == id && id != null)
                .OrderBy(m => Str(m, "release_date") ?? "", StringComparer.Ordinal)
                .Select(m =>
                {
                    var part = MovieListItem(m, language);
                    part["media_type"] = "movie";
                    return (JsonNode)part;
                }).ToArray();
            return new JsonObject
            {
                ["id"] = id,
                ["name"] = Localized(collection, "name", language),
                ["overview"] = Localized(collection, "overview", language),
                ["poster_path"] = MainPicture(collection, "poster_path", "posters", language),
                ["backdrop_path"] = MainPicture(collection, "backdrop_path", "backdrops", language),
                ["parts"] = new JsonArray(parts)
            };
        }

        private static JsonObject Person(JsonObject person, int index, bool cast)
        {
            var name = Str(person, "name");
            // popularity is always 0 and adult always false here. credit_id is built from the
            // person id, the place in the list and cast or crew, not taken from TMDB's stored
            // credit ids.
            var result = new JsonObject
            {
                ["adult"] = false,
                ["gender"] = Int(person, "gender") ?? 0,
                ["id"] = Int(person, "id"),
                ["known_for_department"] = cast ? "Acting" : Str(person, "department"),
                ["name"] = name,
                ["original_name"] = name,
                ["popularity"] = 0,
                ["profile_path"] = Str(person, "profile_path"),
                ["credit_id"] = string.Format(CultureInfo.InvariantCulture, "{0:x8}{1:x4}{2:x4}", Int(person, "id") ?? 0, index, cast ? 1 : 2)
            };
            if (cast)
            {
                result["character"] = Str(person, "character") ?? "";
                result["order"] = Int(person, "order") ?? index;
            }
            else
            {
                result["department"] = Str(person, "department") ?? "";
                result["job"] = Str(person, "job") ?? "";
            }
            return result;
        }

        private JsonArray Genres(JsonObject item)
        {
            var genres = Arr(_catalogue, "genres").OfType<JsonObject>().ToList();
            return new JsonArray(Arr(item, "genre_ids").Select(Int).Where(k => k != null)
                .Select(id => (JsonNode)new JsonObject
                {
                    ["id"] = id,
                    ["name"] = genres.Where(g => Int(g, "id") == id).Select(g => Str(g, "name")).FirstOrDefault() ?? ""
                }).ToArray());
        }

        /// <summary>
        /// The pictures of a list, in the asked languages (include_image_language "fr,en,null", else language), best voted first
        /// </summary>
        private JsonArray Images(JsonObject item, string list, Dictionary<string, string> q, string language)
        {
            string include;
            HashSet<string> languages = null;
            if (q.TryGetValue("include_image_language", out include) && !string.IsNullOrWhiteSpace(include))
                languages = new HashSet<string>(include.Split(',').Select(k => k.Trim().ToLowerInvariant()));
            else if (language != null)
                languages = new HashSet<string> { Two(language) };

            return new JsonArray(Arr(item, list).OfType<JsonObject>()
                .Where(k => languages == null || languages.Contains(Str(k, "iso_639_1")?.ToLowerInvariant() ?? "null"))
                .OrderByDescending(k => Num(k, "vote_average") ?? 0)
                .Select(k =>
                {
                    var path = FilePath(Str(k, "file_path"));
                    int width = Int(k, "width") ?? 0, height = Int(k, "height") ?? 0;
                    byte[] bytes;
                    if ((width == 0 || height == 0) && _images.TryGetValue(path, out bytes))
                        ReadSize(bytes, out width, out height);
                    return (JsonNode)new JsonObject
                    {
                        ["aspect_ratio"] = height == 0 ? 0 : Math.Round((double)width / height, 3),
                        ["height"] = height,
                        ["iso_639_1"] = Str(k, "iso_639_1"),
                        ["file_path"] = path,
                        ["vote_average"] = Num(k, "vote_average") ?? 0,
                        ["vote_count"] = Int(k, "vote_count") ?? 0,
                        ["width"] = width
                    };
                }).ToArray());
        }

        /// <summary>
        /// poster_path, backdrop_path or still_path: the item's own, else its first picture in the language, else its first picture
        /// </summary>
        private static string MainPicture(JsonObject item, string field, string list, string language)
        {
            var own = Str(item, field);
            if (own != null)
                return FilePath(own);
            var pictures = Arr(item, list).OfType<JsonObject>().ToList();
            var chosen = (language == null ? null : pictures.FirstOrDefault(k => string.Equals(Str(k, "iso_639_1"), Two(language), StringComparison.OrdinalIgnoreCase)))
                         ?? pictures.FirstOrDefault();
            var path = chosen == null ? null : Str(chosen, "file_path");
            return path == null ? null : FilePath(path);
        }

        /// <summary>
        /// A text field in the language: its translation ("fr-FR", then "fr"), else the English field for English or no language;
        /// in another language, titles and names stay English and an untranslated overview is empty
        /// </summary>
        private static string Localized(JsonObject item, string field, string language)
        {
            if (language != null && item["translations"] is JsonObject translations)
            {
                foreach (var key in new[] { language, Two(language) })
                {
                    var translation = translations.FirstOrDefault(k => string.Equals(k.Key, key, StringComparison.OrdinalIgnoreCase)).Value as JsonObject;
                    var value = translation == null ? null : Str(translation, field);
                    if (!string.IsNullOrEmpty(value))
                        return value;
                }
            }
            var english = Str(item, field);
            if (field == "overview")
                return language == null || Two(language) == "en" ? english ?? "" : "";
            return english;
        }

        #endregion

        #region IMDb pages

        /// <summary>
        /// The expressions that read the title page, in the order of the cloud's GetImdbRegexResult: title, rating,
        /// release, runtime, actors, directors, plot
        /// </summary>
        public static readonly string[] ImdbRegex =
        {
            "<h1 data-testid=\"hero__title\">(?<Title>[^<]*)</h1>",
            "<span data-testid=\"rating\">(?<Rating>[0-9.]+)</span>",
            "<li data-testid=\"release-date\">(?<Release>[^<]*)</li>",
            "<li data-testid=\"runtime\">(?<Runtime>[0-9]+) min</li>",
            "<ul data-testid=\"cast\">(?:<li>(?<Name>[^<]*)</li>)*</ul>",
            "<ul data-testid=\"directors\">(?:<li>(?<Name>[^<]*)</li>)*</ul>",
            "<p data-testid=\"plot\">(?<Plot>[^<]*)</p>"
        };

        private Reply Imdb(List<string> s, Dictionary<string, string> q)
        {
            string html;
            if (s.Count == 2 && s[1] == "find")
            {
                string text;
                q.TryGetValue("q", out text);
                var year = System.Text.RegularExpressions.Regex.Match(text ?? "", @"\(([0-9]{4})\)\s*$");
                if (year.Success)
                    text = text.Substring(0, year.Index);
                var rows = Items("movies")
                    .Where(m => Str(m, "imdb_id") != null && (!year.Success || YearOf(Str(m, "release_date")) == year.Groups[1].Value))
                    .Where(m => Score(text, Titles(m, "title", "original_title")) > 0)
                    .Select((m, i) => string.Format("<tr class=\"findResult {0}\"><td class=\"primary_photo\"><a href=\"/title/{1}/\"></a></td><td class=\"result_text\"><a href=\"/title/{1}/\">{2}</a> ({3})</td></tr>",
                        i % 2 == 0 ? "odd" : "even", Str(m, "imdb_id"), WebUtility.HtmlEncode(Str(m, "title")), YearOf(Str(m, "release_date"))));
                html = "<table class=\"findList\">" + string.Concat(rows) + "</table>";
            }
            else if (s.Count == 3 && s[1] == "title" && Items("movies").FirstOrDefault(k => Str(k, "imdb_id") == s[2]) is JsonObject movie)
            {
                string List(string testId, IEnumerable<JsonObject> people) =>
                    "<ul data-testid=\"" + testId + "\">" + string.Concat(people.Select(k => "<li>" + WebUtility.HtmlEncode(Str(k, "name")) + "</li>")) + "</ul>";
                // The page carries only the elements the ImdbRegex expressions read, not IMDb's
                // real markup. The rating shown is the catalogue's vote_average.
                html = "<h1 data-testid=\"hero__title\">" + WebUtility.HtmlEncode(Str(movie, "title")) + "</h1>"
                    + "<span data-testid=\"rating\">" + Num(movie, "vote_average")?.ToString(CultureInfo.InvariantCulture) + "</span>"
                    + "<ul><li data-testid=\"release-date\">" + Str(movie, "release_date") + "</li>"
                    + "<li data-testid=\"runtime\">" + Int(movie, "runtime") + " min</li></ul>"
                    + List("cast", Arr(movie, "cast").OfType<JsonObject>())
                    + List("directors", Arr(movie, "crew").OfType<JsonObject>().Where(k => Str(k, "job") == "Director"))
                    + "<p data-testid=\"plot\">" + WebUtility.HtmlEncode(Str(movie, "overview")) + "</p>";
            }
            else
                return new Reply { Status = 404, ContentType = "text/html;charset=utf-8", Body = Encoding.UTF8.GetBytes("<html><body>404 Error</body></html>") };
            return new Reply { ContentType = "text/html;charset=utf-8", Body = Encoding.UTF8.GetBytes("<!DOCTYPE html><html><body>" + html + "</body></html>") };
        }

        #endregion

        #region Pictures

        private Reply Picture(string size, string path)
        {
            byte[] bytes;
            // Any size made of w or h and then digits is accepted, and the stored bytes come back
            // unscaled. TMDB's picture server serves only its listed sizes and scales the picture
            // to the one asked.
            var validSize = size == "original" || (size.Length > 1 && (size[0] == 'w' || size[0] == 'h') && size.Skip(1).All(char.IsDigit));
            if (!validSize || !_images.TryGetValue(path, out bytes))
                return new Reply { Status = 404, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes("Not Found") };
            return new Reply { ContentType = MediaType(bytes), Body = bytes };
        }

        private static string MediaType(byte[] bytes)
        {
            if (bytes.Length >= 8 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
                return "image/png";
            if (bytes.Length >= 3 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                return "image/jpeg";
            if (bytes.Length >= 6 && bytes[0] == (byte)'G' && bytes[1] == (byte)'I' && bytes[2] == (byte)'F')
                return "image/gif";
            if (bytes.Length >= 12 && Encoding.ASCII.GetString(bytes, 8, 4) == "WEBP")
                return "image/webp";
            return "application/octet-stream";
        }

        /// <summary>
        /// Width and height from a PNG (IHDR), a GIF (screen descriptor) or a JPEG (SOF marker)
        /// </summary>
        private static void ReadSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            switch (MediaType(b))
            {
                case "image/png" when b.Length >= 24:
                    width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                    break;
                case "image/gif" when b.Length >= 10:
                    width = b[6] | (b[7] << 8);
                    height = b[8] | (b[9] << 8);
                    break;
                case "image/jpeg":
                    var i = 2;
                    while (i + 9 < b.Length && b[i] == 0xFF)
                    {
                        var marker = b[i + 1];
                        var length = (b[i + 2] << 8) | b[i + 3];
                        if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        {
                            height = (b[i + 5] << 8) | b[i + 6];
                            width = (b[i + 7] << 8) | b[i + 8];
                            return;
                        }
                        i += 2 + length;
                    }
                    break;
            }
        }

        #endregion

        #region Catalogue reading

        private List<JsonObject> Items(string list)
        {
            return Arr(_catalogue, list).OfType<JsonObject>().ToList();
        }

        private static JsonObject ById(IEnumerable<JsonObject> items, string id)
        {
            return id == null ? null : items.FirstOrDefault(k => Int(k, "id")?.ToString(CultureInfo.InvariantCulture) == id);
        }

        private static JsonArray Arr(JsonObject item, string name)
        {
            return item[name] as JsonArray ?? new JsonArray();
        }

        private static string Str(JsonObject item, string name)
        {
            var node = item[name] as JsonValue;
            if (node == null)
                return null;
            string text;
            if (node.TryGetValue(out text))
                return text;
            double number;
            return node.TryGetValue(out number) ? number.ToString(CultureInfo.InvariantCulture) : null;
        }

        private static int? Int(JsonObject item, string name)
        {
            return Int(item[name]);
        }

        private static int? Int(JsonNode node)
        {
            var value = node as JsonValue;
            if (value == null)
                return null;
            int number;
            if (value.TryGetValue(out number))
                return number;
            double real;
            if (value.TryGetValue(out real))
                return (int)real;
            string text;
            return value.TryGetValue(out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : (int?)null;
        }

        private static double? Num(JsonObject item, string name)
        {
            var value = item[name] as JsonValue;
            double number;
            return value != null && value.TryGetValue(out number) ? number : (double?)null;
        }

        private static bool? Bool(JsonObject item, string name)
        {
            var value = item[name] as JsonValue;
            bool flag;
            return value != null && value.TryGetValue(out flag) ? flag : (bool?)null;
        }

        private static string FilePath(string path)
        {
            return path.StartsWith("/", StringComparison.Ordinal) ? path : "/" + path;
        }

        private static string Two(string language)
        {
            return (language.Length > 2 ? language.Substring(0, 2) : language).ToLowerInvariant();
        }

        private static string YearOf(string date)
        {
            return date != null && date.Length >= 4 ? date.Substring(0, 4) : null;
        }

        /// <summary>
        /// "yyyy-MM-dd" as TMDB writes release dates: "yyyy-MM-ddT00:00:00.000Z"
        /// </summary>
        private static string DateTimeText(string date)
        {
            return date != null && date.Length == 10 ? date + "T00:00:00.000Z" : date;
        }

        #endregion
    }
}
