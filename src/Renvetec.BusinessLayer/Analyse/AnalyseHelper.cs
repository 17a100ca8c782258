/*
 * Works out technical details (codecs, channels, languages, definition, aspect ratio, container)
 * for a media file or disc folder, so they can be stored as a TechnicalInfo. GetInfo is the entry
 * point: a folder is first reduced to its most telling IFO, VOB or M2TS file, then the extension
 * decides the route. Real files go through the native MediaInfo library on a separate task and are
 * mapped field by field. ISO images are never opened; a preset profile is chosen from the image
 * size and from keywords in its name. GetDefinition and GetCinemaAspectRatio are public and also
 * feed the MediaInfo mapping.
 */
namespace Renvetec.BusinessLayer.Analyse
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Threading.Tasks;

    using global::Renvetec.Api.Common;
    using global::Renvetec.Framework;

    using MediaInfoLib;

    using Microsoft.Practices.ServiceLocation;

    using ServiceStack.Logging;

    #endregion

    /// <summary>
    /// Provides methods to analyze files and extracts technical informations
    /// </summary>
    public static class AnalyseHelper
    {
        #region Public Properties

        /// <summary>
        /// Gets the version
        /// </summary>
        public static string Version
        {
            // The flag passed to MediaInfo is true only when the OS platform is Unix. Each read
            // creates its own MediaInfo instance and closes it in the finally block, so nothing is
            // kept between calls.
            get
            {
                MediaInfo media = null;
                try
                {
                    var is64bits = Environment.OSVersion.Platform == PlatformID.Unix;

                    media = new MediaInfo(is64bits);

                    var version = media.Option("Info_Version");

                    // Dashes in the reported version text become colons, so "a-b" is returned as
                    // "a:b".
                    var replace = version.Replace("-", ":");
                    return replace;
                }
                catch (AccessViolationException ex)
                {
                    // Any failure to load or query the library is logged and turned into the fixed
                    // text below, so reading the version never throws to the caller.
                    ServiceLocator.Current.GetInstance<ILog>().Error("Mediainfo fail : " + ex, ex);

                    if (media != null)
                    {
                        media.CleanUpAfterAccessViolationException();
                    }

                    return "MediaInfoLib : Not loaded";
                }
                catch (Exception ex)
                {
                    ServiceLocator.Current.GetInstance<ILog>().Error("Mediainfo fail : " + ex, ex);
                    return "MediaInfoLib : Not loaded";
                }
                finally
                {
                    if (media != null)
                    {
                        media.Close();
                    }
                }
            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets technical informations
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <returns>Informations about a video</returns>
        public static async Task<TechnicalInfo> GetInfo(string filename, long size, CultureInfo culture)
        {
            // The language list is only used by the ISO presets, where it fills both audio and
            // subtitle languages: a French culture gives "fr, en", while an English culture stays
            // "en" with no duplicate.
            string language = culture.TwoLetterISOLanguageName.ToLowerInvariant();

            // always add en
            if (language != "en")
            {
                language = language + ", en";
            }

            string container = null;

            // A folder such as a DVD or Blu-ray structure is replaced by one file inside it, and
            // its container label is kept for later. If no IFO, VOB or M2TS file is found,
            // filename becomes null, Path.GetExtension returns null and the method returns null.
            if (Directory.Exists(filename))
            {
                filename = GetBestFileInStructure(filename, out container);
            }

            string ext = Path.GetExtension(filename);
            if (ext != null)
            {
                TechnicalInfo technicalInfo;
                // The uppercase comparison makes ".vob" and ".VOB" take the same branch. Every
                // branch except ISO reads the real file through MediaInfo.
                switch (ext.ToUpper())
                {
                    case ".VOB":
                        technicalInfo = await GetInfoFromFromMediaInfoAsync(filename, size);
                        // VOB files are always labelled "DVD" here, even when they came from a
                        // folder search.
                        container = "DVD";
                        break;
                    case ".ISO":
                        technicalInfo = GetFakeDiskInfos(filename, size, language);
                        break;
                    case ".M2TS":
                        technicalInfo = await GetInfoFromFromMediaInfoAsync(filename, size);
                        // The 3D test looks at the whole path, so "D:\Movies\Avatar 3D\00001.m2ts"
                        // is labelled "Blu-ray 3D".
                        container = filename.Contains("3D") ? "Blu-ray 3D" : "Blu-ray";
                        break;
                    default:
                        technicalInfo = await GetInfoFromFromMediaInfoAsync(filename, size);
                        break;
                }

                // Check container:
                if (technicalInfo != null && container != null)
                {
                    technicalInfo.Container = container;
                }

                return technicalInfo;
            }

            return null;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Converts a <see cref="FileInfo"/> to a <see cref="TechnicalInfo"/>
        /// </summary>
        /// <param name="fileInfo">The fileI nfo.</param>
        /// <param name="filepath">The filepath.</param>
        /// <returns>
        /// The <see cref="TechnicalInfo"/>.
        /// </returns>
        private static TechnicalInfo ConvertFileInfoToTechnicalInfo(FileInfo fileInfo, string filepath)
        {
            // FileInfo here is the project's wrapper built from an opened MediaInfo instance, not
            // System.IO.FileInfo.
            if (fileInfo == null)
            {
                return null;
            }

            var technicalInfo = new TechnicalInfo();

            string extension = Path.GetExtension(filepath);

            if (!string.IsNullOrWhiteSpace(extension))
            {
                // The container falls back to the extension without its dot, so ".mkv" becomes
                // "MKV"; GetInfo may overwrite it later.
                technicalInfo.Container = extension.Substring(1).ToUpper();
            }

            // Channels, codec and profile come from the first audio stream only; other streams add
            // only their language.
            StreamDetailsAudio audio = fileInfo.StreamDetails.Audios.FirstOrDefault();
            if (audio != null)
            {
                technicalInfo.AudioChannels = audio.Channels;
                technicalInfo.AudioCodec = audio.Format;

                if (!string.IsNullOrWhiteSpace(audio.FormatProfile))
                {
                    technicalInfo.AudioFormatProfile = audio.FormatProfile;
                }
            }

            string[] audios = fileInfo.StreamDetails.Audios.Select(l => l.Language).ToArray();
            // Audio languages keep stream order, duplicates and blanks, so streams "fr", "en",
            // "fr" give "FR, EN, FR".
            technicalInfo.AudioLanguages = string.Join(", ", audios).ToUpper();

            StreamDetailsVideo video = fileInfo.StreamDetails.Videos.FirstOrDefault();
            if (video != null)
            {
                technicalInfo.VideoCodec = video.Codec;
                technicalInfo.VideoFramerate = video.FrameRate;

                // The runtime is assigned only when the duration text can be parsed; otherwise the
                // default on TechnicalInfo stays.
                int? videoRuntimeMin = ParseRuntime.ParseRun(video.Duration);
                if (videoRuntimeMin.HasValue)
                {
                    technicalInfo.Runtime = videoRuntimeMin.Value;
                }

                var width = 0;
                var height = 0;
                var colorDepth = 0;
                // Unparseable width, height or depth stay 0. A width of 0 makes GetDefinition
                // return the height as text and GetCinemaAspectRatio return null.
                int.TryParse(video.Width, out width);
                int.TryParse(video.Height, out height);
                int.TryParse(video.ColorDepth, out colorDepth);

                technicalInfo.VideoDefinition = GetDefinition(width, height, video.ScanType);

                // HDR is marked only for the two lowercase definitions GetDefinition produces for
                // widths of 3840 and above, and only at 10 bits or more: 3840x2160 at 10 bits
                // gives "uhd" and "HDR", the same picture at 8 bits gives no HDR.
                if ((technicalInfo.VideoDefinition == "4k" || technicalInfo.VideoDefinition == "uhd") && colorDepth >= 10)
                {
                    technicalInfo.HDR = "HDR";
                }

                technicalInfo.VideoAspectRatio = GetCinemaAspectRatio(width, height);

                technicalInfo.VideoColorDepth = colorDepth;
            }

            var langSub = new List<string>();
            if (fileInfo.StreamDetails != null && fileInfo.StreamDetails.Subtitles != null)
            {
                langSub.AddRange(fileInfo.StreamDetails.Subtitles.Select(l => l.Language));
            }

            // Unlike audio, subtitle languages drop blanks, remove duplicates and are sorted, so
            // "fr", "", "en", "fr" gives "EN, FR".
            technicalInfo.Subtitles = string.Join(", ", langSub.Where(k => !string.IsNullOrWhiteSpace(k)).Distinct().OrderBy(k => k).ToArray()).ToUpper();

            // Each field is logged at debug level; null strings are logged as empty and a missing
            // color depth as -1.
            var logger = ServiceLocator.Current.GetInstance<ILog>();
            logger.Debug("Media info found for " + filepath);
            logger.Debug(technicalInfo.AudioChannels ?? string.Empty);
            logger.Debug(technicalInfo.AudioCodec ?? string.Empty);
            logger.Debug(technicalInfo.AudioFormatProfile ?? string.Empty);
            logger.Debug(technicalInfo.AudioLanguages ?? string.Empty);
            logger.Debug(technicalInfo.Container ?? string.Empty);
            logger.Debug(technicalInfo.Runtime);
            logger.Debug(technicalInfo.Subtitles ?? string.Empty);
            logger.Debug(technicalInfo.VideoAspectRatio ?? string.Empty);
            logger.Debug(technicalInfo.VideoCodec ?? string.Empty);
            logger.Debug(technicalInfo.VideoDefinition ?? string.Empty);
            logger.Debug(technicalInfo.VideoColorDepth ?? -1);
            logger.Debug(technicalInfo.VideoFramerate ?? string.Empty);

            return technicalInfo;
        }

        private static async Task<TechnicalInfo> GetInfoFromFromMediaInfoAsync(string filename, long size)
        {
            // In the live demo runtime no file is analysed and null is returned, which GetInfo
            // passes on unchanged.
            if (RenvetecController.ServerRuntimeType == global::Renvetec.Api.Common.UdpMessage.ServerRuntimeType.LiveDemo)
            {
                return null;
            }

            if (!File.Exists(filename))
            {
                return null;
            }

            // The native analysis is synchronous, so it is started as a separate task and awaited,
            // which keeps GetInfo asynchronous for its callers.
            var info = await Task.Factory.StartNew(() => GetInfoFromFromMediaInfo(filename, size));
            return info;
        }

        /// <summary>
        /// Gets the info from from media info.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="size">The size.</param>
        /// <returns>a <see cref="TechnicalInfo"/></returns>
        [HandleProcessCorruptedStateExceptions]
        private static TechnicalInfo GetInfoFromFromMediaInfo(string filename, long size)
        {
            // HandleProcessCorruptedStateExceptions on this method is what lets the
            // AccessViolationException handler below see access violations raised inside the
            // native library on .NET Framework.
            MediaInfo media = null;

            // A size of 0 returns null before the native library is loaded at all.
            if (size == 0)
            {
                return null;
            }

            try
            {
                var logger = ServiceLocator.Current.GetInstance<ILog>();
                logger.Debug("GetInfoFromFromMediaInfo Start");

                var is64bits = Environment.OSVersion.Platform == PlatformID.Unix;

                media = new MediaInfo(is64bits);

                var version = media.Option("Info_Version");
                logger.Debug("GetInfoFromFromMediaInfo version " + version);

                // An empty version string is taken as a library that cannot be used; the exception
                // thrown here lands in the general handler, is logged and gives null.
                if (version.Length == 0)
                {
                    throw new Exception("MediaInfo: this version of the DLL is not compatible");
                }

                // Open must come before the FileInfo wrapper is built, since the wrapper reads its
                // stream details from this instance.
                media.Open(filename);

                var fileInfo = new FileInfo(media);

                return ConvertFileInfoToTechnicalInfo(fileInfo, filename);
            }
            catch (AccessViolationException ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error("Mediainfo fail : " + ex, ex);

                // Cleanup after an access violation may itself fail; that error is swallowed
                // because the instance is dropped in any case.
                try
                {
                    if (media != null)
                    {
                        media.CleanUpAfterAccessViolationException();
                    }
                }
                catch (Exception)
                {
                    // nothing, since it's no more needed
                }

                // Clearing the reference makes the finally block skip Close on an instance that
                // has already been cleaned up.
                media = null;
                return null;
            }
            catch (Exception ex)
            {
                ServiceLocator.Current.GetInstance<ILog>().Error("Mediainfo fail : " + ex, ex);
                return null;
            }
            finally
            {
                // Close runs on every other path, including a successful return and the general
                // exception path.
                if (media != null)
                {
                    media.Close();
                }
            }
        }

        private static string GetBestFileInStructure(string path, out string container)
        {
            // The search order is IFO, then VOB, then M2TS, and the first non-null result wins.
            // Each helper resets container to null, so the label always comes from the helper that
            // succeeded, or is null when all three fail.
            return GetFromIFO(path, out container) ?? GetFromVOB(path, out container) ?? GetFromM2TS(path, out container);
        }

        private static string GetFromVOB(string filenameAndPath, out string container)
        {
            container = null;
            // All subfolders are searched. The largest VOB is taken as the main title; ties go to
            // the first file listed.
            var files = new List<string>(DirectoryHelper.GetFiles(filenameAndPath, "*.vob", SearchOption.AllDirectories));
            var infos = files.Select(file => new System.IO.FileInfo(file)).ToArray();
            // On an empty folder the FirstOrDefault predicate never runs, so Max is never called
            // on an empty array and null is returned.
            System.IO.FileInfo maxSize = infos.FirstOrDefault(k => k.Length == infos.Max(m => m.Length));
            if (maxSize == null)
            {
                return null;
            }

            container = "DVD";

            return maxSize.FullName;
        }

        private static string GetFromM2TS(string filenameAndPath, out string container)
        {
            container = null;
            var files = new List<string>(DirectoryHelper.GetFiles(filenameAndPath, "*.m2ts", SearchOption.AllDirectories));
            var infos = files.Select(file => new System.IO.FileInfo(file)).ToArray();
            System.IO.FileInfo maxSize = infos.FirstOrDefault(k => k.Length == infos.Max(m => m.Length));
            if (maxSize == null)
            {
                return null;
            }

            // As in GetInfo, the 3D label depends only on "3D" appearing in the folder path, not
            // on the file found.
            container = filenameAndPath.Contains("3D") ? "Blu-ray 3D" : "Blu-ray";

            return maxSize.FullName;
        }

        private static string GetFromIFO(string filenameAndPath, out string container)
        {
            container = null;
            var files = new List<string>(DirectoryHelper.GetFiles(filenameAndPath, "*.ifo", SearchOption.AllDirectories));
            var infos = files.Select(file => new System.IO.FileInfo(file)).ToArray();
            // The largest IFO file is taken to mark the main title set.
            System.IO.FileInfo maxSize = infos.FirstOrDefault(k => k.Length == infos.Max(m => m.Length));
            if (maxSize == null)
            {
                return null;
            }

            string found = maxSize.FullName;

            string fileNameWithoutExtension = PathHelper.GetFileNameWithoutExtension(found);
            // The part after the last underscore is replaced by "_1.vob", so a name such as
            // "VTS_01_0" becomes "VTS_01_1.vob", the first data file of that title set.
            int idx = fileNameWithoutExtension.LastIndexOf("_", StringComparison.Ordinal);
            fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, idx);
            fileNameWithoutExtension = fileNameWithoutExtension + "_1.vob";
            // If no such VOB exists, the IFO path itself is returned and later analysed by
            // MediaInfo.
            if (File.Exists(fileNameWithoutExtension))
            {
                found = fileNameWithoutExtension;
            }

            container = "DVD";

            return found;
        }

        private static TechnicalInfo GetDvdInfos(string twoLetterIsoLanguages)
        {
            // A fixed DVD profile used for small ISO images. Runtime is 0 because nothing is read
            // from the image, and the language list fills both audio and subtitles.
            return
                    new TechnicalInfo
                        {
                            VideoAspectRatio = "2.35:1", 
                            VideoCodec = "MPEG-2", 
                            VideoFramerate = "50.00", 
                            AudioCodec = "Dolby Digital", 
                            AudioChannels = "5.1", 
                            AudioLanguages = twoLetterIsoLanguages, 
                            Subtitles = twoLetterIsoLanguages, 
                            Runtime = 0, 
                            VideoDefinition = "sd", 
                            Container = "DVD",
                            VideoColorDepth = 8
                        };
        }
        #endregion

        private static TechnicalInfo GetBluRayInfos(string twoLetterIsoLanguages)
        {
            return
                new TechnicalInfo
                {
                    VideoAspectRatio = "2.35:1",
                    VideoCodec = "AVC",
                    VideoFramerate = "23.976",
                    AudioCodec = "DTS-HD MA",
                    AudioChannels = "5.1",
                    AudioLanguages = twoLetterIsoLanguages,
                    Subtitles = twoLetterIsoLanguages,
                    Runtime = 0,
                    VideoDefinition = "1080p",
                    Container = "Blu-ray",
                    VideoColorDepth = 8
                };
        }

        private static TechnicalInfo GetBluRay4kHDRInfos(string twoLetterIsoLanguages)
        {
            // Of all the presets, this is the only one that sets HDR; it is chosen for large ISO
            // images with no naming keywords.
            return
                new TechnicalInfo
                    {
                        VideoAspectRatio = "2.35:1",
                        VideoCodec = "HEVC",
                        VideoFramerate = "23.976",
                        AudioCodec = "Dolby Atmos",
                        AudioChannels = "Object based / 8",
                        AudioLanguages = twoLetterIsoLanguages,
                        Subtitles = twoLetterIsoLanguages,
                        Runtime = 0,
                        VideoDefinition = "4K",
                        HDR = "HDR",
                        Container = "Blu-ray"
                    };
        }

        private static TechnicalInfo GetBluRay3DInfos(string twoLetterIsoLanguages)
        {
            return
                new TechnicalInfo
                {
                    VideoAspectRatio = "2.35:1",
                    VideoCodec = "AVC",
                    VideoFramerate = "23.976",
                    AudioCodec = "DTS-HD MA",
                    AudioChannels = "5.1",
                    AudioLanguages = twoLetterIsoLanguages,
                    Subtitles = twoLetterIsoLanguages,
                    Runtime = 0,
                    VideoDefinition = "1080p",
                    Container = "Blu-ray 3D",
                    VideoColorDepth = 8
                };
        }

        private static TechnicalInfo GetUHDMovieInfos(string twoLetterIsoLanguages, string videoDefinition)
        {
            // The definition text is passed in, so the same profile serves both "UHD" and "4K"
            // names.
            return
                new TechnicalInfo
                {
                    VideoAspectRatio = "2.35:1",
                    VideoCodec = "AVC",
                    VideoFramerate = "23.976",
                    AudioCodec = "DTS-HD MA",
                    AudioChannels = "5.1",
                    AudioLanguages = twoLetterIsoLanguages,
                    Subtitles = twoLetterIsoLanguages,
                    Runtime = 0,
                    VideoDefinition = videoDefinition,
                    Container = "Blu-ray",
                    VideoColorDepth = 8
                };
        }

        private static TechnicalInfo GetFakeDiskInfos(string filename, long sizeFile, string twoLetterIsoLanguages)
        {
            string extension = Path.GetExtension(filename);
            extension = extension?.ToUpperInvariant();

            double gb = 0;
            if (extension == ".ISO")
            {
                // A non-zero size from the caller is used as given; only when it is 0 is the
                // length of the ISO file on disk read. With no size and no file, gb stays 0 and
                // the DVD profile is chosen.
                if (sizeFile != 0)
                {
                    // Size of the Dummy file = size of the folder structure
                    gb = sizeFile / 1024.0 / 1024.0 / 1024.0;
                }
                else if (File.Exists(filename))
                {
                    var fi = new System.IO.FileInfo(filename);
                    gb = fi.Length / 1024.0 / 1024.0 / 1024.0;
                }

                // The size decides the disc type: 4.3 GB counts as a DVD, 25 GB or more as a
                // Blu-ray.
                extension = gb < 10 ? ".VOB" : ".M2TS";
            }

            switch (extension)
            {
                case ".M2TS":
                    // Keywords are checked in order on the upper-cased parent folder plus file
                    // name, so the first match wins: "Movie.2160p.3D" picks the 4K profile, not
                    // the 3D one.
                    string s = GetFileNameAndParentFolderToUpper(filename);
                    if (s.Contains("UHD") || s.Contains("ULTRAHD") || s.Contains("ULTRA-HD"))
                    {
                        return GetUHDMovieInfos(twoLetterIsoLanguages, "UHD");
                    }

                    if (s.Contains("4K") || s.Contains("2160") || s.Contains("3840") || s.Contains("4096"))
                    {
                        return GetUHDMovieInfos(twoLetterIsoLanguages, "4K");
                    }

                    if (s.Contains("3D"))
                    {
                        return GetBluRay3DInfos(twoLetterIsoLanguages);
                    }

                    // Only with no keyword does size decide: 60 GB gives the 4K HDR profile, 40 GB
                    // the plain Blu-ray profile.
                    if (gb > 55)
                    {
                        return GetBluRay4kHDRInfos(twoLetterIsoLanguages);
                    }

                    return GetBluRayInfos(twoLetterIsoLanguages);
                case ".VOB":
                // Any other extension falls back to the DVD profile.
                default:
                    return GetDvdInfos(twoLetterIsoLanguages);
            }
        }

        private static string GetFileNameAndParentFolderToUpper(string filename)
        {
            // For "C:\Movies\Avatar 3D\disc.iso" this gives "AVATAR 3D\DISC", so keywords in
            // either the folder or the file name are found.
            string dir = Path.GetFileName(Path.GetDirectoryName(filename));
            string file = Path.GetFileNameWithoutExtension(filename);

            string s = "";
            // When there is no parent folder name, only the file name is used, so the result is
            // never null.
            if (dir == null)
            {
                if (file != null)
                {
                    s = file.ToUpper();
                }
            }
            else
            {
                s = Path.Combine(dir, file).ToUpper();
            }

            return s;
        }
        
        /// <summary>
        /// Gets the cinema aspectRatio.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>the cinema aspectRatio</returns>
        public static string GetCinemaAspectRatio(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            // 1920x1080 gives 1.777…, shown as "1.78:1"; 1920x800 gives "2.40:1".
            float ratio = (float)width / height;

            // The number is formatted with the current culture, so a comma decimal separator is
            // replaced to give "2,40:1" → "2.40:1" on every culture.
            return string.Format("{0:0.00}:1", ratio).Replace(",", ".");
        }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="scanType">Type of the scan.</param>
        /// <returns>the definition</returns>
        public static string GetDefinition(int width, int height, string scanType)
        {
            string definition;

            // Unknown sizes return the height as text, so a missing width with height 1080 gives
            // "1080", and 0x0 gives "0".
            if (width <= 0 || height <= 0)
            {
                definition = height.ToString();
            }
            else if (width < 1280)
            {
                definition = "sd";
            }
            else if (width < 1920 || height == 720)
            {
                definition = "720p";
            }
            else if (width < 3840 || height == 1080 || height == 1088)
            {
                definition = "1080" + (scanType == "Interlaced" ? "i" : "p");
            }
            else if (width < 4096)
            {
                definition = "uhd";
            }
            else if (width < 7680)
            {
                definition = "4k";
            }
            else
            {
                definition = "8k";
            }

            return definition;
        }
    }
}
