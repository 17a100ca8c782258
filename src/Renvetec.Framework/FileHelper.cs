/*
 * File-system helpers: cached SHA-1 hashing by path, temp file creation, a size lookup that falls
 * back to 0, and moving a file or directory to a free target path with the outcome reported
 * through a callback. Only GetHash keeps state: a path-to-hash cache shared across threads under
 * one lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renvetec.Api.Common;

namespace Renvetec.Framework
{
    public static class FileHelper
    {
        private static readonly object Lock = new object();

        private static readonly Dictionary<string, string> HashTable = new Dictionary<string, string>();

        public static string GetHash(string path)
        {
            // The lock is held while hashing, so concurrent callers wait for each other, even when
            // they hash different files.
            lock (Lock)
            {
                try
                {
                    // A hash is computed once per path string and reused afterwards, even if the
                    // file later changes. Missing files and read errors return null and are not
                    // cached.
                    if (HashTable.ContainsKey(path))
                    {
                        return HashTable[path];
                    }

                    if (File.Exists(path))
                    {
                        using (var inputStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                        {
                            string sha1 = Sha1Helper.ComputeSHA1(inputStream);

                            HashTable.Add(path, sha1);

                            return sha1;
                        }   
                    }

                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }          

        public static string CreateTempFile(byte[] bytesToWrite)
        {
            // GetTempFileName already creates an empty file, so with null bytes the caller still
            // gets an existing zero-length file.
            var tempFile = Path.GetTempFileName();

            if (bytesToWrite != null)
            {
                if (!Directory.Exists(Path.GetDirectoryName(tempFile)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(tempFile));
                }

                var fileStream = File.Create(tempFile);
                fileStream.Write(bytesToWrite, 0, bytesToWrite.Length);
                fileStream.Close();
            }

            return tempFile;
        }

        public static long GetFileSize(string contextualPath)
        {
            try
            {
                // FileInfo.Length throws for a missing file, and the catch turns that into 0, so 0
                // means either an empty file or one that is unavailable.
                var fileInfo = new FileInfo(contextualPath);
                if (fileInfo != null)
                {
                    return fileInfo.Length;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 0;
        }

        public static void MoveVideoToNewLocation(string actualPath, string newPath, Action<ErrorCode, string> onResult)
        {
            try
            {
                // Identical paths return without invoking onResult at all.
                if (actualPath == newPath)
                {
                    return;
                }

                var fileAttributes = File.GetAttributes(actualPath);
                Directory.CreateDirectory(Path.GetDirectoryName(newPath));
                
                var isDirectory = (fileAttributes & FileAttributes.Directory) == FileAttributes.Directory;
                // On success the callback gets the path returned here. A failure before this line
                // reports the requested path instead.
                newPath = PathHelper.SearchPathNotUse(newPath, actualPath, isDirectory);

                if(isDirectory)
                {
                    Directory.Move(actualPath, newPath);                    
                }
                else
                {
                    File.Move(actualPath, newPath);
                }      
            }
            catch (Exception)
            {
                if (onResult != null) onResult(ErrorCode.MoveFileFailed, newPath);
                return;
            }
            if (onResult != null) onResult(ErrorCode.Success, newPath);
        }
    }
}
