/*
 * Unit tests of framework helpers that need no server. They cover encryption round trips, Unix
 * epoch seconds, parsing season and episode numbers from file names, and moving a video when the
 * target name is taken. The class is outside the "Server" collection, so xUnit may run it
 * alongside the server tests.
 */
using System;
using System.IO;
using Renvetec.Api.Common;
using Renvetec.Common;
using Renvetec.Framework;
using Xunit;

namespace Renvetec.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void CryptoHelper_DecryptsWhatItEncrypted_OnlyWithTheSamePassPhrase()
        {
            // This encrypts with the default pass phrase.
            var cipher = CryptoHelper.Encrypt("nas-password");

            Assert.NotEqual("nas-password", cipher);
            Assert.Equal("nas-password", CryptoHelper.Decrypt(cipher));
            // Decrypting with another pass phrase returns something other than the plain text
            // instead of throwing.
            Assert.NotEqual("nas-password", CryptoHelper.Decrypt(cipher, "another pass phrase"));
            // Empty input encrypts to null, not to a cipher string.
            Assert.Null(CryptoHelper.Encrypt(""));
        }

        [Fact]
        public void DateTimeExtension_GivesSecondsSinceUnixEpoch()
        {
            // One day after the epoch is 24 × 3600 = 86400 seconds.
            Assert.Equal(86400d, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).GetUnixEpoch());
        }

        /// <summary>
        /// These are three naming forms: SxxEyy, NxNN, and a three-digit number read as one season
        /// digit plus two episode digits. Numbers are strings: "S02E05" gives "2" and "5", while
        /// "104" gives "1" and "04".
        /// </summary>
        [Theory]
        [InlineData("The.Show.S02E05.720p.mkv", "2", "5")]
        [InlineData("The Show 1x03.avi", "1", "3")]
        [InlineData("The Show - 104 - Pilot.avi", "1", "04")]
        public void SeasonEpisodeNumber_ParsesTheFileNameForms(string fileName, string season, string episode)
        {
            var numbers = SeasonEpisodeNumber.ParseNumbers(fileName);

            // Each name yields exactly one season and episode pair.
            Assert.Equal(new SeasonEpisodeNumber(season, episode), Assert.Single(numbers));
        }

        [Fact]
        public void FileHelper_MovesAVideo_KeepsAnExistingFile_AndReportsAFailure()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var source = Path.Combine(folder, "movie.mkv");
            var target = Path.Combine(folder, "Movies", "Movie (2001).mkv");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllText(source, "video");
            // The target already exists, to force the name-collision path.
            File.WriteAllText(target, "another video");

            ErrorCode code = ErrorCode.None;
            string newPath = null;
            // The callback receives the result code and the path actually used.
            FileHelper.MoveVideoToNewLocation(source, target, (c, p) => { code = c; newPath = p; });

            Assert.Equal(ErrorCode.Success, code);
            // With the target taken, the video goes to the same name with " (1)" before the
            // extension, and the existing file is left as it was.
            Assert.Equal(Path.Combine(folder, "Movies", "Movie (2001) (1).mkv"), newPath);
            Assert.Equal("video", File.ReadAllText(newPath));
            Assert.Equal("another video", File.ReadAllText(target));

            // The source is gone after the first move, so the second move reports MoveFileFailed.
            FileHelper.MoveVideoToNewLocation(source, target, (c, p) => code = c);
            Assert.Equal(ErrorCode.MoveFileFailed, code);
            Directory.Delete(folder, true);
        }
    }
}
