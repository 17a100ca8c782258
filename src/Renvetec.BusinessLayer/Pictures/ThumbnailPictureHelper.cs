/*
 * Pre-generates resized copies of a media item's background and poster pictures.
 * GeneratePictureTheme chooses the target sizes from the item type and, for posters, the theme
 * name. It hands each list to Precalcule, which runs on the thread pool, reads the original by
 * hash through a picture manager and writes one file per size folder. Sizes already present are
 * skipped, so repeated calls only fill gaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.Api.Common;
using Renvetec.Common;
using Renvetec.Framework;
using static Renvetec.Api.Common.ItemType;

namespace Renvetec.BusinessLayer.Pictures
{
	public class ThumbnailPictureHelper
	{
		private UserPaths _userPath;

		public ThumbnailPictureHelper(UserPaths userPath)
		{
			_userPath = userPath;
		}

		public async Task GeneratePictureTheme(string backgroundHash, string posterHash, string theme, ItemType type)
		{
			// The background finishes before the poster starts, and a null hash skips that half.
			await GenerateBackgroundTheme(backgroundHash, type);
			await GeneratePosterTheme(posterHash, theme, type);
		}

		private async Task GenerateBackgroundTheme(string backgroundHash, ItemType type)
		{
			if (backgroundHash == null)
			{
				return;
			}

			// Item types not listed here produce no background sizes.
			switch (type)
			{
				case Movie:
				case Custom:
					await Precalcule(backgroundHash,
					new Size() { Width = 1280, Height = 720 },
					new Size() { Width = 1920, Height = 1080 },
					new Size() { Width = 400, Height = 230 }
					);
					break;

				case TVShow:
					await Precalcule(backgroundHash,
					new Size() { Width = 1280, Height = 720 },
					new Size() { Width = 1920, Height = 1080 },
					new Size() { Width = 400, Height = 230 }
					);
					break;
			}
		}

		private async Task GeneratePosterTheme(string posterHash, string theme, ItemType type)
		{
			if (posterHash == null)
			{
				return;
			}

			switch (type)
			{
				case Movie:
				case Custom:
					// Theme names other than "Default" and "Silver" produce nothing. TV shows and
					// seasons get one poster size; movies, custom items and episodes get two.
					if (theme == "Default")
					{
						await Precalcule(posterHash, new Size() { Width = 255, Height = 410 }, new Size() { Width = 460, Height = 685 });
					}
					else if (theme == "Silver")
					{
						await Precalcule(posterHash, new Size() { Width = 205, Height = 307 }, new Size() { Width = 480, Height = 720 });
					}
					break;
				case TVShow:
					if (theme == "Default")
					{
						await Precalcule(posterHash, new Size() { Width = 255, Height = 410 });
					}
					else if (theme == "Silver")
					{
						await Precalcule(posterHash, new Size() { Width = 205, Height = 307 });
					}
					break;
				case TVShowSeason:
					if (theme == "Default")
					{
						await Precalcule(posterHash, new Size() { Width = 255, Height = 410 });
					}
					else if (theme == "Silver")
					{
						await Precalcule(posterHash, new Size() { Width = 205, Height = 307 });
					}
					break;
				case TVShowEpisode:
					if (theme == "Default")
					{
						await Precalcule(posterHash, new Size() { Width = 280, Height = 184 }, new Size() { Width = 470, Height = 270 });
					}
					else if (theme == "Silver")
					{
						await Precalcule(posterHash, new Size() { Width = 280, Height = 157 }, new Size() { Width = 410, Height = 235 });
					}
					break;
			}
		}

		public async Task Precalcule(string hash, params Size[] sizes)
		{
			await Task.Run(() =>
			{
				try
				{
					if (hash == null)
					{
						return;
					}

					var pictureManager = PictureManagerFactory.Create(_userPath.UserId, _userPath.Collection);

					// Keeps sizes with nonzero width and height whose folder has no file for this
					// hash yet; for example, 1280x720 is dropped once "1280x720_100" holds the
					// hash.
					var concatenates = sizes.Select(k => new { k, folder = pictureManager.SizeFolder(k.Width, k.Height) })
						.Where(a => a.k.Width != 0 && a.k.Height != 0 && !pictureManager.Exists(hash, a.folder))
						.Select(a => new { Size = a.k, Folder = a.folder }).ToArray();

					if (!concatenates.Any())
					{
						return;
					}

					// With nothing left to generate, or no original at the top level, nothing is
					// read.
					if (!pictureManager.Exists(hash, null))
					{
						return;
					}

					var data = pictureManager.ReadAllBytes(hash, null);
					var helper = ServiceLocator.Current.GetInstance<IPictureHelper>();
					var infoSize = helper.GetImageSize(data);

					foreach (var concatenate in concatenates)
					{
						// Target dimensions come from ResizeUniformToFill, given the original's
						// size and the requested size.
						var size = helper.ResizeUniformToFill(infoSize.Width, infoSize.Height, concatenate.Size.Width, concatenate.Size.Height);

						var newData = helper.GetImage(data, size);

						// If the computed size equals the original's and re-encoding did not
						// shrink the data, an empty marker is stored so readers fall back to the
						// original. Otherwise the resized bytes are written.
						if (size.Equals(infoSize) && newData.Length >= data.Length)
						{
							pictureManager.UseOriginal(hash, concatenate.Folder);
						}
						else
						{
							pictureManager.WriteAllBytes(hash, newData, concatenate.Folder);
						}
					}
				}
				catch (Exception exception)
				{
					// A failure on any size stops the remaining sizes and is logged with the user
					// and collection, not thrown to the awaiting caller.
					LogFormater.LogMessage(LogType.Error, _userPath.UserId.ToString(), _userPath.Collection, exception, new List<string> { "Unable to convert or save a picture" }, null);
				}
			});
		}
	}
}
