using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Renvetec.BusinessLayer.Pictures;
using Renvetec.Common.Core;
using ServiceStack.Logging;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common.UdpMessage;

namespace Renvetec.BusinessLayer.Scrap.Pictures
{
    /// <summary>
    /// Backdrop lookup for a Group, using Context.Background and backdrop files next to the media.
    /// </summary>
    public class BackdropPictureContext : AbstractGetPictureContext<Group>
    {
        public static string Vid => "BackdropPictureContext";

        public BackdropPictureContext(Group groupe, UserPaths userPaths) : base(groupe, userPaths) { }


        public override bool ExistFromPicturesFolders()
        {
            return PictureManager.Exists(Context.Background);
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
            // Only Backdrop results reach the base selection; when there are none, it gets an
            // empty array.
            pictures = pictures.Where(k => k.PictureType == PictureType.Backdrop).ToArray();
            return base.SelectBest(pictures, culture, pictureType);
        }

        public override string SearchLocalPicture()
        {
            try
            {
                string directoryPath = Path.GetDirectoryName(Context.Path);

                // Return null if the path is undefined.
                if (directoryPath == null)
                {
                    return null;
                }
                // If the directory is not exist, stop here.
                if (!Directory.Exists(directoryPath))
                {
                    return null;
                }

                // Starts empty so an enumeration failure, which is only logged, counts as no media
                // and the name lookup goes on.
                var filenames = new string[] { }.AsEnumerable();
                // The Where and Select are deferred and run at the ElementAtOrDefault check below,
                // where only the outer catch applies.
                try
                {
                    // Only take if there is only one media in the folder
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



                // Reached with zero or one media file in the folder, since a second one returns
                // null above. Extensions are lowered before matching, so "Film.MKV" counts. Names
                // are tried in this order and the first existing file wins, e.g. background.jpg
                // over back.png; null when none exists.
                return new[]
            {
                "background.jpg", 
                "background.png", 
                    "backdrop.jpg", 
                    "backdrop.png", 
                    "back.jpg", 
                    "back.png", 
            }.Select(filename => Path.Combine(directoryPath, filename))
        .FirstOrDefault(File.Exists);
            }
            catch (Exception ex) {
                ServiceLocator.Current.GetInstance<ILog>().Error(ex.Message, ex);
                return null;
            }
        }
    }
}
