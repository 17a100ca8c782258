/*
 * Migration step for database version 6 that rewrites stored paths on removable storage so they
 * start with a "<storage id>" marker instead of the folder's mount path. Video, error and
 * deleted-media paths are rewritten first against the old folder paths. Only then are the folder
 * rows themselves shortened, because the matching needs their original values.
 */
using System;
using System.Linq;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration 
{
    public class MigrationToV06 : MigrationTask
    {
        public override bool SetVersion { get { return true; } }
        public override int DbVersion { get { return 6; } }

        protected override void DoWork()
        {
            Folder[] folders = Repository.SettingsRepository.GetFolders();

            foreach (Video video in Repository.VideoRepository.GetAllVideo())
            {
                video.Path = ChangeAmovibleFolderV4(video.Path, folders);
                // Video paths are also Unicode-normalized after the rewrite, to form C by default.
                if (video.Path != null)
                    video.Path = video.Path.Normalize();
            }

            foreach (MediaScasError medias in Repository.MediaScasErrorRepository.GetMediasScasError(0, 0))
            {
                medias.Path = ChangeAmovibleFolderV4(medias.Path, folders);
            }

            foreach (DeletedMedia del in Repository.ItemRepository.GetAllDeletedMedias())
            {
                del.Path = ChangeAmovibleFolderV4(del.Path, folders);
            }

            foreach (Folder fo in folders)
            {
                fo.Path = FolderTableChange(fo);
            }
            Repository.SaveChanges();
        }
        
        private string ChangeAmovibleFolderV4(string oldPath, Folder[] folders)
        {
            int maxLength = 0;
            string newPath = null;

            foreach (Folder fo in folders)
            {
                // Only folders with a storage id take part, and the longest matching prefix wins.
                // For example, folder E:\Movies with id G turns E:\Movies\a.mkv into <G>\a.mkv,
                // and any '/' becomes '\'.
                if ((fo.StorageId != Guid.Empty) && oldPath != null && oldPath.StartsWith(fo.Path))
                {
                    int length = fo.Path.Length;
                    if (maxLength < length)
                    {
                        maxLength = length;
                        var idString = string.Format("<{0}>", fo.StorageId);
                        newPath = oldPath.Replace(fo.Path, idString).Replace('/', '\\');
                    }
                }
            }

            // A null path, or one under no removable folder, is returned unchanged.
            return newPath ?? oldPath;
        }
        
        private string FolderTableChange(Folder folder)
        {
            if (folder.StorageId == Guid.Empty)
                return (folder.Path);

            string path = folder.Path;

            // A drive-letter path loses its drive, so E:\Movies\Kids becomes Movies\Kids; a
            // /Volumes or /storage path loses its first two segments, so /Volumes/Disk/Movies
            // becomes Movies.
            if (path.Substring(1).StartsWith(":\\"))
            {
                string[] temp = path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                path = String.Join("\\", temp.Skip(1).ToArray());
            }
            else if (path.StartsWith("/Volumes") || path.StartsWith("/storage"))
            {
                string[] temp = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                path = String.Join("\\", temp.Skip(2).ToArray());
            }
            return path;
        }
    }
}
