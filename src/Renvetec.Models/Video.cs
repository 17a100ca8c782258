/*
 * Maps the Videos table with a video's actors, directors, air date, rating, runtime, synopsis,
 * file path and hash, plus video and audio technical fields and bookmark values. Its Id is both
 * the key and a TriggerOnDeleteCascade reference to the Items table.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Renvetec.Models.Schema;

namespace Renvetec.Models
{
    [Table("Videos")]
    public class Video
    {
        [Key]
        [TriggerOnDeleteCascade(typeof(Item))]
        public Guid Id { get; set; }
        public string Actors { get; set; }
        public string Directors { get; set; }
        /// <summary>
        /// Nullable, so a video with no known air date stores null.
        /// </summary>
        public DateTime? Aired { get; set; }
        public int Rating100 { get; set; }
        public int Runtime { get; set; }
        public string Subtitles { get; set; }
        public string Container { get; set; }

        public string Synopsis { get; set; }

        public string Path { get; set; }
        public string Hash { get; set; }

        public string VideoAspectRatio { get; set; }
        public string VideoDefinition { get; set; }
        public string HDR { get; set; }
        public string VideoCodec { get; set; }
        public string VideoFramerate { get; set; }
        public int? VideoColorDepth { get; set; }

        public string AudioChannels { get; set; }
        public string AudioCodec { get; set; }
        public string AudioFormatProfile { get; set; }
        public string AudioLanguages { get; set; }

        /// <summary>
        /// The declared default for both bookmark fields is -1, but a new instance in code starts
        /// at 0 until set.
        /// </summary>
        [DefaultValue(-1)]
        public int BookmarkVideoLength { get; set; }

        [DefaultValue(-1)]
        public int BookmarkVideoPosition { get; set; }

        /// <summary>
        /// A new instance in code starts false, the same as this declared default.
        /// </summary>
        [DefaultValue(0)]
        public bool IsFirstMutualisationDone { get; set; }
    }
}
