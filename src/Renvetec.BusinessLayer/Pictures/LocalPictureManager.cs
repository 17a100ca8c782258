/*
 * Keeps picture files on disk under a Pictures folder inside the user's collection path. The
 * full-size picture sits at the top level, named by its hash, and resized variants sit in size
 * subfolders. Init must be called first, because every path is built from the IUserPaths it
 * stores. An empty file in a size folder marks that the top-level original should be served
 * instead.
 */
using System;
using System.IO;
using ServiceStack.Logging;
using Renvetec.Api.Common;
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Repositories;

namespace Renvetec.BusinessLayer.Pictures
{
	public class LocalPictureManager : IPictureManager
	{
		private IUserPaths _userPaths;

		public bool Exists(string name, string folder)
		{
			try
			{
				// An empty name or any exception, such as bad path characters or access errors,
				// reports false.
				if (string.IsNullOrEmpty(name)) return false;
				string fullPath;

				if (!string.IsNullOrEmpty(folder))
				{
					fullPath = Path.Combine(PicturesPath, folder, name);
				}
				else
				{
					fullPath = Path.Combine(PicturesPath, name);
				}

				return File.Exists(fullPath);
			}
			catch
			{
				return false;
			}
		}

		public void Init(IUserPaths userpath)
		{
			_userPaths = userpath;
		}

		public byte[] ReadAllBytes(string name, string folder)
		{
			string fullPath;

			if (!string.IsNullOrEmpty(folder))
			{
				fullPath = Path.Combine(PicturesPath, folder, name);
			}
			else
			{
				fullPath = Path.Combine(PicturesPath, name);
			}

			byte[] content = File.ReadAllBytes(fullPath);
			// Zero bytes is the marker left by UseOriginal, so the read falls back to the
			// top-level file of the same name. A missing file throws to the caller.
			if (content.Length == 0)
			{
				fullPath = Path.Combine(PicturesPath, name);
				content = File.ReadAllBytes(fullPath);
			}
			return content;
		}

		public void WriteAllBytes(string name, byte[] data, string folder)
		{
			string fullPath;

			if (!string.IsNullOrEmpty(folder))
			{
				fullPath = Path.Combine(PicturesPath, folder);

				if (!Directory.Exists(fullPath))
				{
					Directory.CreateDirectory(fullPath);
				}

				fullPath = Path.Combine(fullPath, name);
			}
			else
			{
				fullPath = Path.Combine(PicturesPath, name);
			}

			File.WriteAllBytes(fullPath, data);
		}

		/// <summary>
		/// Creates an empty placeholder in the folder unless a file already exists there, so an
		/// existing resized copy is never overwritten.
		/// </summary>
		public void UseOriginal(string hash, string folder)
		{
			if (string.IsNullOrEmpty(folder))
			{
				return;
			}

			var folderPath = Path.Combine(PicturesPath, folder);

			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}

			var filePath = Path.Combine(folderPath, hash);

			if (File.Exists(filePath))
			{
				return;
			}


			File.WriteAllText(filePath, "");
		}

		public void Copy(string originalFile, string hash)
		{
			var dest = Path.Combine(PicturesPath, hash);

			// Overwrites any existing file with that hash at the top level.
			File.Copy(originalFile, dest, true);
		}

		private string PicturesPath
		{
			get
			{
				// The folder is created on every access if it is missing. A creation error is only
				// logged and the path is still returned, so the file call that follows is the one
				// that fails.
				var picturesPath = Path.Combine(_userPaths.CollectionPath, "Pictures");
				try
				{
					if (!Directory.Exists(picturesPath))
					{
						Directory.CreateDirectory(picturesPath);
					}
				}
				catch (Exception exception)
				{
					ServiceLocator.Current.GetInstance<ILog>().Error(exception.Message, exception);
				}
				return picturesPath;
			}
		}
	}
}
