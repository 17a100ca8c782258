/*
 * Json.NET shapes of the credits block of a TMDB movie or TV show: the cast, and the crew with
 * each person's job and department.
 */
using Newtonsoft.Json;

namespace Renvetec.Plugin.TMDB.TmdbJson
{
    /// <summary>
    /// The "credits" of a movie or a TV show
    /// </summary>
    public class TmdbCredits
    {
        [JsonProperty("cast")]
        public TmdbCast[] Cast { get; set; }
        [JsonProperty("crew")]
        public TmdbCrew[] Crew { get; set; }
    }

    public class TmdbCast
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("character")]
        public string Character { get; set; }
        /// <summary>
        /// A relative path on the image server, or null when TMDB has no picture.
        /// </summary>
        [JsonProperty("profile_path")]
        public string ProfilePath { get; set; }
        /// <summary>
        /// The billing position given by TMDB, 0 for the top name; nothing here sorts the array by
        /// it.
        /// </summary>
        [JsonProperty("order")]
        public int Order { get; set; }
    }

    public class TmdbCrew
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Job is the exact role and Department is its group. One person can appear several times
        /// with different jobs.
        /// </summary>
        [JsonProperty("job")]
        public string Job { get; set; }
        [JsonProperty("department")]
        public string Department { get; set; }
        [JsonProperty("profile_path")]
        public string ProfilePath { get; set; }
    }
}
