// Plain stand-in for the Dropbox .NET SDK (package Dropbox.Api): only the members the picture upload uses.
// There is no Dropbox service here, so an upload fails the way the real SDK fails when the Dropbox API cannot
// be reached: its task ends in an HttpRequestException (a connection error), and the caller's error path runs.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Dropbox.Api.Files;
using Dropbox.Api.Files.Routes;

namespace Dropbox.Api
{
    /// <summary>A client of the Dropbox API, authorised by an OAuth2 access token.</summary>
    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken)
        {
            if (oauth2AccessToken == null)
            {
                throw new ArgumentNullException(nameof(oauth2AccessToken));
            }

            Files = new FilesUserRoutes();
        }

        /// <summary>The routes of the "files" namespace.</summary>
        public FilesUserRoutes Files { get; private set; }

        public void Dispose()
        {
        }
    }
}

namespace Dropbox.Api.Files
{
    /// <summary>What an upload does when a file is already at the path.</summary>
    public class WriteMode
    {
        private WriteMode()
        {
        }

        /// <summary>Replace the file that is there.</summary>
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();

            private Overwrite()
            {
            }
        }
    }
}

namespace Dropbox.Api.Files.Routes
{
    /// <summary>The routes of the "files" namespace.</summary>
    public class FilesUserRoutes
    {
        internal FilesUserRoutes()
        {
        }

        /// <summary>
        /// Uploads body to path. There is no Dropbox service here: the task always fails with an
        /// <see cref="HttpRequestException"/> (a connection error), as the real SDK's does without network.
        /// </summary>
        public Task UploadAsync(string path, WriteMode mode = null, Stream body = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            return Task.FromException(new HttpRequestException(
                HttpRequestError.ConnectionError,
                "Dropbox upload of '" + path + "' failed: the Dropbox API cannot be reached from this server (no Dropbox service here)."));
        }
    }
}
