/*
 * Turns MediaInfo stream data into an XML-serializable description of a media file.
 * FileInfo(MediaInfo) builds a StreamDetails, which walks the video, audio, text and general
 * streams by index and creates one detail object per stream. Each detail constructor reads named
 * MediaInfo parameters as strings, and the audio and video ones rewrite some values into display
 * labels. The parameterless constructors let XmlSerializer rebuild the objects, and the XmlElement
 * names set the XML tags. The MediaInfo instance is only read here; it is never opened or closed.
 */
using System;
using System.Xml.Serialization;
using MediaInfoLib;

namespace Renvetec.BusinessLayer.Analyse
{
    [Serializable]
    public class FileInfo
    {
        [XmlElement("streamdetails")]
        public StreamDetails StreamDetails;

        /// <summary>
        /// Left out of the XML and not set by either constructor shown.
        /// </summary>
        [XmlIgnore]
        public string MediaType;

        public FileInfo()
        {

        }

        public FileInfo(MediaInfo mediaInfo)
        {
            // In a newly built object this field is still null, so a StreamDetails is always built
            // from mediaInfo.
            if (StreamDetails == null)
            {
                StreamDetails = new StreamDetails(mediaInfo);
            }
        }
    }

    [Serializable]
    public class StreamDetails
    {
        /// <summary>
        /// XmlElement on a list writes each item as a repeated &lt;audio&gt; element directly
        /// inside streamdetails, with no wrapping element. The other three lists follow the same
        /// rule.
        /// </summary>
        [XmlElement("audio")]
        public System.Collections.Generic.List<StreamDetailsAudio> Audios = new System.Collections.Generic.List<StreamDetailsAudio>();

        [XmlElement("subtitle")]
        public System.Collections.Generic.List<StreamDetailsSubtitle> Subtitles = new System.Collections.Generic.List<StreamDetailsSubtitle>();

        [XmlElement("video")]
        public System.Collections.Generic.List<StreamDetailsVideo> Videos = new System.Collections.Generic.List<StreamDetailsVideo>();

        [XmlElement("general")]
        public System.Collections.Generic.List<StreamDetailsGeneral> General = new System.Collections.Generic.List<StreamDetailsGeneral>();

        public StreamDetails()
        {

        }

        public StreamDetails(MediaInfo mediaInfo)
        {
            
            // Stream indices run from 0 to Count_Get minus one, so a kind with no streams leaves
            // its list empty. Count_Get is called again on every loop test.
            for (int stream = 0; stream < mediaInfo.Count_Get(StreamKind.Video); stream++)
            {
                Videos.Add(new StreamDetailsVideo(mediaInfo, stream));
            }

            for (int stream = 0; stream < mediaInfo.Count_Get(StreamKind.Audio); stream++)
            {
                Audios.Add(new StreamDetailsAudio(mediaInfo, stream));
            }

            for (int stream = 0; stream < mediaInfo.Count_Get(StreamKind.Text); stream++)
            {
                Subtitles.Add(new StreamDetailsSubtitle(mediaInfo, stream));
            }

            // Recup genre
            for (int stream = 0; stream < mediaInfo.Count_Get(StreamKind.General); stream++)
            {
                // Each StreamDetailsGeneral constructor also calls Inform on the shared MediaInfo
                // before it reads its fields.
                General.Add(new StreamDetailsGeneral(mediaInfo, stream));
            }
        }
    }

    [Serializable]
    public class StreamDetailsAudio
    {
        [XmlElement("channels")]
        public string Channels;

        [XmlElement("codec")]
        public string Codec;

        [XmlElement("codec_hint")]
        public string CodecHint;

        [XmlElement("format")]
        public string Format;

        [XmlElement("format_profile ")]
        public string FormatProfile;

        [XmlElement("language")]
        public string Language;

        [XmlElement("duration")]
        public string Duration;

        public StreamDetailsAudio()
        {

        }

        /// <summary>
        /// Every value is kept as the string MediaInfo returns, apart from the Format and Channels
        /// rewrites below.
        /// </summary>
        public StreamDetailsAudio(MediaInfo mediaInfo, int stream)
        {
            // Identification du Codec
            Codec = mediaInfo.Get(StreamKind.Audio, stream, "CodecID");
            CodecHint = mediaInfo.Get(StreamKind.Audio, stream, "CodecID/Hint");
            Duration = mediaInfo.Get(StreamKind.Audio, stream, "Duration/String2");
            Format = mediaInfo.Get(StreamKind.Audio, stream, "Format");
            FormatProfile = mediaInfo.Get(StreamKind.Audio, stream, "Format_Profile");

            // Exceptions id
            if (Format == "MPEG Audio")
            {
                Format = "MP3";
            }

            // The rewrites run in sequence, so their order matters. An AC-3 stream with the TrueHD
            // profile becomes Dolby Digital here and then Dolby TrueHD at the last check.
            if (Format == "Vorbis" || Format == "AC-3")
            {
                Format = "Dolby Digital";
            }

            // The MA and "MA / Core" profiles of DTS both map to DTS-HD MA; any other DTS profile
            // stays DTS.
            if (Format == "DTS" && FormatProfile == "MA")
            {
                Format = "DTS-HD MA";
            }

            if (Format == "DTS" && FormatProfile == "MA / Core")
            {
                Format = "DTS-HD MA";
            }

            if (Format == "Dolby Digital" && FormatProfile == "TrueHD")
            {
                Format = "Dolby TrueHD";
            }

            // Identification Nb de chaines
            Channels = mediaInfo.Get(StreamKind.Audio, stream, "Channel(s)");

            // Exception id
            switch (Channels)
            {
                // Channel counts become layout labels, so 6 gives 5.1. A value not listed, such as
                // 4 or an empty string, is kept as read.
                case "1":
                    Channels = "1.0";
                    break;
                case "2":
                    Channels = "2.0";
                    break;
                case "3":
                    Channels = "2.1";
                    break;
                case "6":
                    Channels = "5.1";
                    break;
                case "7":
                    Channels = "6.1";
                    break;
                case "8":
                    Channels = "7.1";
                    break;
            }

            // Identification de la langue des fichiers audio
            Language = mediaInfo.Get(StreamKind.Audio, stream, "Language");
        }
    }

    [Serializable]
    public class StreamDetailsGeneral
    {
        [XmlElement("album")]
        public string Album;

        [XmlElement("trackname")]
        public string TrackName;

        [XmlElement("tracknameposition")]
        public string TrackNamePosition;

        [XmlElement("duration")]
        public string Duration;

        [XmlElement("performer")]
        public string Performer;

        [XmlElement("genre")]
        public string Genre;

        [XmlElement("year")]
        public string Year;

        [XmlElement("comment")]
        public string Comment;

        [XmlElement("coverData")]
        public string CoverData;

        [XmlIgnore]
        public string Format;

        public StreamDetailsGeneral()
        {

        }

        public StreamDetailsGeneral(MediaInfo mediaInfo, int stream)
        {
            mediaInfo.Inform();

            // Fields are read by MediaInfo parameter name. Track and Track/Position are stored in
            // TrackName and TrackNamePosition.
            Album = mediaInfo.Get(StreamKind.General, stream, "Album");
            TrackName = mediaInfo.Get(StreamKind.General, stream, "Track");
            TrackNamePosition = mediaInfo.Get(StreamKind.General, stream, "Track/Position");
            Duration = mediaInfo.Get(StreamKind.General, stream, "Duration/String2");
            Performer = mediaInfo.Get(StreamKind.General, stream, "Performer");
            Genre = mediaInfo.Get(StreamKind.General, stream, "Genre");
            Year = mediaInfo.Get(StreamKind.General, stream, "Year");
            Comment = mediaInfo.Get(StreamKind.General, stream, "Comment");
            CoverData = mediaInfo.Get(StreamKind.General, stream, "Cover_Data");
        }
    }

    public class StreamDetailsSubtitle
    {
        [XmlElement("language")]
        public string Language;

        public StreamDetailsSubtitle()
        {

        }

        public StreamDetailsSubtitle(MediaInfo mediaInfo, int stream)
        {
            // Identification de la langue des sous-titres
            Language = mediaInfo.Get(StreamKind.Text, stream, "Language");
        }
    }

    [Serializable]
    public class StreamDetailsVideo
    {
        [XmlElement("codec")]
        public string Codec;

        [XmlElement("duration")]
        public string Duration;

        [XmlElement("framerate")]
        public string FrameRate;

        [XmlElement("height")]
        public string Height;

        [XmlElement("scantype")]
        public string ScanType;

        [XmlElement("width")]
        public string Width;

        [XmlElement("colorDepth")]
        public string ColorDepth;

        public StreamDetailsVideo()
        {

        }

        public StreamDetailsVideo(MediaInfo mediaInfo, int stream)
        {
            // Identification du Codec
            // Codec vidéo (XVID, H264...)
            Codec = mediaInfo.Get(StreamKind.Video, stream, "CodecID/Hint");
            Width = mediaInfo.Get(StreamKind.Video, stream, "Width");
            Height = mediaInfo.Get(StreamKind.Video, stream, "Height");
            Duration = mediaInfo.Get(StreamKind.Video, stream, "Duration/String2");
            ScanType = mediaInfo.Get(StreamKind.Video, stream, "ScanType");
            FrameRate = mediaInfo.Get(StreamKind.Video, stream, "FrameRate");
            // The BitDepth parameter is stored in ColorDepth and written as colorDepth.
            ColorDepth = mediaInfo.Get(StreamKind.Video, stream, "BitDepth");

            // Exceptions
            if (Codec == "AVC HD")
            {
                // An "AVC HD" hint is reported as plain AVC.
                Codec = "AVC";
            }

            if (Codec == "Microsoft")
            {
                // A Microsoft hint is cleared so that the Format fallback below supplies the
                // codec.
                Codec = null;
            }

            if (string.IsNullOrEmpty(Codec))
            {
                // With no usable hint, the stream's Format is used instead. MPEG Video is the
                // exception: it becomes MPEG-2 only when Format_Version is "Version 2", and any
                // other version leaves Codec null or empty.
                var format = mediaInfo.Get(StreamKind.Video, stream, "Format");

                if (format == "MPEG Video")
                {
                    if (mediaInfo.Get(StreamKind.Video, stream, "Format_Version") == "Version 2")
                    {
                        Codec = "MPEG-2";
                    }
                }
                else
                {
                    Codec = format;
                }
            }
        }
    }
}
