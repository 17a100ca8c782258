/*
 * Maps the TrueMediaInfo table, keyed by TrueId, with technical details of a media file: scan
 * type, runtime, subtitles and container, then video aspect ratio, definition, codec, frame rate,
 * color depth, height, width and HDR, then audio channels, codec, format profile and languages.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Renvetec.Models
{
    [Table("TrueMediaInfo")]
    public class TrueMediaInfo
    {
        /// <summary>
        /// The key is named TrueId rather than Id, so TriggerOnDeleteCascade would report TrueId as
        /// this type's key.
        /// </summary>
        [Key]
        public Guid TrueId { get; set; }

        public string TrueScanType { get; set; }
        public int TrueRuntime { get; set; }
        public string TrueSubtitles { get; set; }
        public string TrueContainer { get; set; }

        public string TrueVideoAspectRatio { get; set; }
        public string TrueVideoDefinition { get; set; }
        public string TrueVideoCodec { get; set; }
        public string TrueVideoFramerate { get; set; }
        /// <summary>
        /// Nullable, unlike TrueRuntime, so a missing color depth can be stored as null.
        /// </summary>
        public int? TrueVideoColorDepth { get; set; }

        /// <summary>
        /// Height and width are held as strings, not numbers.
        /// </summary>
        public string TrueHeight { get; set; }
        public string TrueWidth { get; set; }

        public string TrueHDR { get; set; }

        public string TrueAudioChannels { get; set; }
        public string TrueAudioCodec { get; set; }
        public string TrueAudioFormatProfile { get; set; }
        public string TrueAudioLanguages { get; set; }
    }
}
