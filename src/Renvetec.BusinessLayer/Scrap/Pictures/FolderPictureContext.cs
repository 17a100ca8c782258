/*
 * Chooses a poster for a Group in three ways. It reports whether the group's poster is already
 * stored, ranks scraped posters with a preference for the group's season, and looks for a poster
 * image beside the group's media file. SelectBest narrows the candidates and hands each set to the
 * shared ranking in the base class. SearchLocalPicture gives up when the folder holds two or more
 * media files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using ServiceStack.Logging;
using Renvetec.Api.Common.UdpMessage;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.Common.Core;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;

namespace Renvetec.BusinessLayer.Scrap.Pictures
{
    public class FolderPictureContext : AbstractGetPictureContext<Group>
    {
        public FolderPictureContext(Group groupe, UserPaths userPath) : base(groupe, userPath) { }

        public static string Vid => "FolderPictureContext";
        

        public override bool ExistFromPicturesFolders()
        {
            // Under the Media runtime type this reports false without consulting storage.
            if (RenvetecController.ServerRuntimeType == ServerRuntimeType.Media)
            {
                return false;
            }
            
            // Otherwise presence is checked for the key held in the group's Poster.
            return PictureManager.Exists(Context.Poster);
        }

        /// <summary>
        /// Function that allow to chose picture among the ones downloaded.
        /// </summary>
        /// <param name="pictures">Pictures list to chose in.</param>
        /// <param name="culture">The culture.</param>
        /// <param name="pictureType">The context type we are getting picture from.</param>
        /// <returns>Best picture selected.</returns>
        public override IPictureResult SelectBest(IPictureResult[] pictures, CultureInfo culture, PictureType pictureType)
        {
            // With a season set, posters for that exact season are ranked first. The base returns
            // null for an empty set, which falls through to the general pass below.
            if (Context.Season != null)
            {
                var localePostersSeasonSpecific = pictures.Where(k => k.PictureType == PictureType.Poster && k.Season == Context.Season).ToArray();

                var postersSeasonSpecific = base.SelectBest(localePostersSeasonSpecific, culture, pictureType);
                if (postersSeasonSpecific != null)
                    return postersSeasonSpecific;
            }
            else
            {
                // Without a season, posters marked season 0 are tried first.
                var localePostersGeneric = pictures.Where(k => k.PictureType == PictureType.Poster && k.Season == 0).ToArray();

                var postersGeneric = base.SelectBest(localePostersGeneric, culture, pictureType);

                if (postersGeneric != null)
                    return postersGeneric;
            }

            // Last pass takes posters of any season, so a group can still get another season's
            // poster; the result is null only when there are no posters at all.
            pictures = pictures.Where(k => k.PictureType == PictureType.Poster).ToArray();
            return base.SelectBest(pictures, culture, pictureType);
        }

        public override string SearchLocalPicture()
        {
            try
            {
                string directoryPath = Path.GetDirectoryName(Context.Path);

                // Return null if the path is undefined.
                if (directoryPath == null)
                    return null;

                // If the directory is not exist, stop here.
                if (!Directory.Exists(directoryPath))
                    return null;

                // Starts empty so that a failure while listing files is logged and the search
                // continues as if the folder had no media. Files count as media when their
                // lower-cased extension is in ScanConst.MediaSearchPattern. ElementAtOrDefault(1)
                // is non-null only when a second media file exists, e.g. a.mkv and b.mkv, and then
                // no local picture is used.
                var filenames = new string[]{}.AsEnumerable(); 
                try
                {
                    //Don't take local picture if there is more than one media in the folder
                    filenames = DirectoryHelper.EnumerateFiles(directoryPath).Select(k => new { k, extension = (Path.GetExtension(k) ?? string.Empty).ToLower() })
                                                                      .Where(a => ScanConst.MediaSearchPattern.Contains(a.extension))
                                                                      .Select(a => a.k);
                }
                catch (Exception ex) {
                    ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
                }
                

                //search for a media in the path of the current media
                if (filenames.ElementAtOrDefault(1) != null)
                    return null;


                // Names are tried in this order and the first existing path is returned; if both
                // folder.jpg and poster.jpg exist, folder.jpg wins. The result is null when none
                // exists.
                return new[]
            {
                "icon.jpg", 
                "folder.jpg", 
                    "folder.png", 
                    "poster.jpg", 
                    "icon.png", 
                    "poster.png", 
                    "front.jpg", 
                    "front.png", 
            }.Select(filename => Path.Combine(directoryPath, filename))
        .FirstOrDefault(File.Exists);
            }
            catch (Exception ex)
            {
                // Any other failure is logged and yields null, so callers never see an exception
                // from this search.
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
                return null;
            }
        }
    }
}
