/*
 * Holds static helpers for a Renvetec NAS host, which is detected by a vendor subkey under
 * HKLM\SOFTWARE. They read and write the NAS token and per-codec audio ripping flags in that
 * subkey, and activate the token for a user in the background through RenvetecClient. They also
 * rewrite UNC media paths by replacing the third path segment with a library folder or by building
 * a title-based file name. The registry methods return results or error codes instead of throwing,
 * while the path helpers need at least three path segments.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Win32;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer.Api;
using Renvetec.Common;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.RenvetecNAS
{
    public class RenvetecNASHelper
    {
        public static bool IsRenvetecNAS()
        {
            try
            {
                // Any registry access failure counts as "not a NAS" instead of propagating.
                return Registry.LocalMachine.OpenSubKey("SOFTWARE")?.OpenSubKey("MCBInc") != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ConfigureNas(string renvetecNasToken)
        {
            try
            {
                // Both subkeys are opened writable. If either is missing, the resulting null
                // reference lands in the catch and false is returned.
                Registry.LocalMachine.OpenSubKey("SOFTWARE", true).OpenSubKey("MCBInc", true).SetValue("Renvetec NAS Token", renvetecNasToken);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetRenvetecNASToken()
        {
            try
            { 
                // Missing subkeys give null through the ?. chain. A missing value makes GetValue
                // return null, so ToString throws, and the catch also returns null.
                return Registry.LocalMachine?.OpenSubKey("SOFTWARE")?.OpenSubKey("MCBInc")?.GetValue("Renvetec NAS Token").ToString();
            }
            catch
            {
                return null;
            }
        }

        public static string GetTeamviewerId()
        {
            try
            {
                // This works like the token lookup, but reads ClientID from a different subkey
                // under SOFTWARE and returns null if it is absent.
                return Registry.LocalMachine?.OpenSubKey("SOFTWARE")?.OpenSubKey("TeamViewer")?.GetValue("ClientID").ToString();
            }
            catch
            {
                return null;
            }
        }

        public static void RegisterForUser(Guid authKey)
        {
            // Runs in the background and the caller does not wait for it. Each failed check (not a
            // NAS, no token, token rejected) ends it silently without activating anything.
            Task.Run(async () =>
            {
                if (!IsRenvetecNAS())
                    return;

                var token = GetRenvetecNASToken();
                if (token == null)
                    return;

                var renvetecClient = new RenvetecClient();

                var result = await RenvetecClient.CheckToken(token);
                if (result.ErrorCode != ErrorCode.Success)
                    return;

                await renvetecClient.ActivateToken(authKey, token);
            });
        }

        public static CodecRipAudioResult GetCodecRipAudioInRegistry(CodecRipAudioRequest request)
        {
            var result = new CodecRipAudioResult();

            if (!IsRenvetecNAS())
            {
                result.ErrorCode = ErrorCode.NoRenvetecNas;
                return result;
            }

            // Set only after the NAS check, so a NoRenvetecNas result carries no list.
            result.CodecsEnabled= new System.Collections.Generic.List<string>();

            try
            {
                var renvetecMCBKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true)?.OpenSubKey("MCBInc", true);

                // A failure on one codec sets Error but the loop goes on, so the result can list
                // the enabled codecs and still report an error. A null key from the open fails
                // here for every codec.
                foreach (var c in request.Codecs)
                {
                    try
                    {
                        if (renvetecMCBKey.GetValue(c) != null)
                        {
                            if (Convert.ToBoolean(renvetecMCBKey.GetValue(c)))
                            {
                                result.CodecsEnabled.Add(c);
                            }
                        }
                        else
                        {
                            // A codec with no stored value is enabled by default and written back
                            // as "true". For example, with FLAC stored as "False" and MP3 absent,
                            // only MP3 is returned, and MP3 now exists in the registry.
                            renvetecMCBKey.SetValue(c, "true");
                            result.CodecsEnabled.Add(c);
                        }
                    }
                    catch (Exception)
                    {
                        result.ErrorCode = ErrorCode.Error;
                    }
                }

                return result;
            }
            catch
            {
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }

        public static SetCodecRipAudioResult SetCodecRipAudioInRegistry(SetCodecRipAudioRequest request)
        {
            var result = new SetCodecRipAudioResult();

            if (!IsRenvetecNAS())
            {
                result.ErrorCode = ErrorCode.NoRenvetecNas;
                return result;
            }

            try
            {
                var renvetecMCBKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true)?.OpenSubKey("MCBInc", true);

                // The name is stored in upper case. The Get method looks names up as given, which
                // still matches because Windows registry value names are case-insensitive.
                var codec = request.Codec.ToUpperInvariant();

                renvetecMCBKey.SetValue(codec, request.Status);

                return result;
            }
            catch (Exception)
            {
                result.ErrorCode = ErrorCode.Error;
                return result;
            }
        }

        public static string ChangePathToTvShowFolder(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath)) return sourcePath;

            // Empty segments are dropped, so "\\\\nas\\share\\Movies\\Film\\a.mkv" splits into
            // [nas, share, Movies, Film, a.mkv]. The path needs at least three segments, or the
            // index below throws.
            var p = sourcePath.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);
            p[2] = "TVShows";

            // The rest of the path is kept: the example above becomes
            // \\nas\share\TVShows\Film\a.mkv.
            var new_path = @"\\" + String.Join(@"\", p);
            return new_path;
        }

        public static string ChangePathToMoviesFolder(string sourcePath)
        {
            if (string.IsNullOrEmpty(sourcePath)) return sourcePath;

            var p = sourcePath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            p[2] = "Movies";

            // Only the server, the share, "Movies" and the last segment are kept. For example,
            // \\nas\share\TVShows\Show\ep.mkv becomes \\nas\share\Movies\ep.mkv.
            var new_path =@"\\" +p[0]+@"\"+p[1]+@"\"+p[2]+@"\"+ p.Last();
            return new_path;
        }

        public static string RenameFileOnRenvetecNasWithTitle(string path,string title,string episode)
        {
            if (string.IsNullOrEmpty(path)) return path;

            var episodes = SeasonEpisodeNumber.ParseNumbers(episode);
            var pathExtension = PathHelper.GetExtension(path);

            title= PathHelper.NormalizeAndCleanTitle(title); 

            var splittedPath = path.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries).ToList() ;

            // With parsed episodes, the file goes into a folder named after the cleaned title. Its
            // name is the title followed by each episode as Season x Episode, separated by spaces,
            // plus the extension. Everything after the third segment of the original path is
            // discarded.
            if (episodes.Any())
            {
                episode = string.Join(" ", episodes.Select(k => k.Season + "x" + k.Episode).ToArray());
                string new_path = @"\\" + splittedPath[0] + @"\" + splittedPath[1] + @"\" + splittedPath[2] + @"\" + title + @"\" + title + " " + episode + pathExtension;

                return new_path;
            }

            // Without episode numbers, the file sits directly under the third segment and is named
            // after the title plus the extension.
            return @"\\" + splittedPath[0] + @"\" + splittedPath[1] + @"\" + splittedPath[2] + @"\" + title + pathExtension;
        }
    }
}
