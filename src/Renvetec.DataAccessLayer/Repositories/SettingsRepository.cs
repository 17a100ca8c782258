/*
 * Reads and writes application settings kept as JSON strings in a key-value table, and maintains
 * the list of scanned folders. Each setting's key is the name of a DatabaseParameters member. The
 * getters parse the stored text with ServiceStack and fall back to the type's default when the key
 * is absent, and GetSettings gathers them all into one Settings object. The setter skips unchanged
 * values, so the LastChange read back by GetDictDate moves only on real changes. Folder writes
 * turn empty user names and passwords into null before the value-by-value diff in SetFolders, so
 * blank and missing credentials match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using Renvetec.Common.Database;
using System.Globalization;
using Renvetec.Models;
using Renvetec.DataAccessLayer.DataAccessObjects;
using ServiceStack;

namespace Renvetec.DataAccessLayer.Repositories
{
    public class SettingsRepository : RepositoryBase
    {
        public SettingsRepository(Repository repository)
            : base(repository)
        {
        }

        public Settings GetSettings()
        {
            // Each property reads one entry, and an absent entry gives default(T). A missing bool
            // is therefore false and a missing int is 0; only the explicit fallbacks below change
            // that.
            return new Settings()
            {
                Language = GetDictValue(DatabaseParameters.Language),
                InterfaceLanguage = GetDictValue(DatabaseParameters.InterfaceLanguage) ?? GetDictValue(DatabaseParameters.Language),
                ShowSeenState = GetDictValue<bool>(DatabaseParameters.ShowSeenState),
                Theme = GetDictValue(DatabaseParameters.Theme),
                Recents = GetDictValue<int>(DatabaseParameters.DurationRecentsDays),
                WatchFoldersChanges = GetDictValue<bool>(DatabaseParameters.WatchFoldersChanges),
                ScanAtLauch = GetDictValue<bool>(DatabaseParameters.ScanAtLauch),
                HasAReflection = GetDictValue<bool>(DatabaseParameters.HasAReflection),
                HeaderOnMovie = GetDictValue<bool>(DatabaseParameters.HeaderOnMovie),
                AutoScan = GetDictValue<bool>(DatabaseParameters.AutoScan),
                AutoScanTimeSpan = GetDictValue<int>(DatabaseParameters.AutoScanTimeSpan),
                MovieInfoScraper = GetDictValue(DatabaseParameters.MovieInfoScraper),
                MoviePictureScraper = GetDictValue(DatabaseParameters.MoviePictureScraper),
                TvShowInfoScraper = GetDictValue(DatabaseParameters.TvShowInfoScraper),
                TvShowPictureScraper = GetDictValue(DatabaseParameters.TvShowPictureScraper),
                ExcludedWords = GetDictValue<string>(DatabaseParameters.ExcludedWords),
                IsExcludeAtFirstFind = GetDictValue<bool>(DatabaseParameters.IsExcludeAtFirstFind),
                Email = GetDictValue<string>(DatabaseParameters.UserEmail)?.ToLowerInvariant(),
                AddToSagaOnScrap = GetDictValue<bool>(DatabaseParameters.AddToSagaOnScrap),
                ParentalControlCode = GetDictValue<string>(DatabaseParameters.ParentalControlCode),
                AutoTagAllowedForChildrenInGroups = GetDictValue<bool>(DatabaseParameters.AutoTagAllowedForChildrenInGroups),
                IsVariableStream = GetDictValue<bool>(DatabaseParameters.IsVariableStream),
                StreamQuality = GetDictValue<string>(DatabaseParameters.StreamQuality) ?? "veryhigh",
                MarkPreviousEpisodes = GetDictValue<string>(DatabaseParameters.MarkPreviousEpisodes),
                SeenStateAuto = GetDictValue<bool>(DatabaseParameters.SeenStateAuto),
                ArticlesFilters = GetDictValue<string>(DatabaseParameters.ArticleFilter),
                NextEpisode = GetDictValue<bool>(DatabaseParameters.NextEpisode),
                MainMenuVariation = GetDictValue<string>(DatabaseParameters.MainMenuVariation),
                SoundOnPoster = GetDictValue<bool>(DatabaseParameters.SoundOnPoster),
                SoundOnSynopsis = GetDictValue<bool>(DatabaseParameters.SoundOnSynopsis),
                SoundVolume = GetDictValue<string>(DatabaseParameters.SoundVolume),
                SountrackIconVisible = GetDictValue<bool>(DatabaseParameters.SountrackIconVisible),
                BluRayMenuLaunchBehaviour = GetDictValue<string>(DatabaseParameters.BluRayMenuLaunchBehaviour),
                SoundtrackTos = GetDictValue<bool>(DatabaseParameters.SoundtrackTos),
                RenameFileOnNasWhenScan = GetDictValue<bool>(DatabaseParameters.RenameFileOnNasWhenScan),
                SubtitlePrimaryLanguage = GetDictValue(DatabaseParameters.SubtitlePrimaryLanguage),
                SubtitleSecondaryLanguage = GetDictValue(DatabaseParameters.SubtitleSecondaryLanguage),
                TimeBetweenEpisodes = GetDictValue<int>(DatabaseParameters.TimeBetweenEpisodes),
                IsNewAllModuleActivated = GetDictValue<bool>(DatabaseParameters.IsNewAllModuleActivated),
                IsRenameAsked = GetDictValue<bool>(DatabaseParameters.IsRenameAsked), 
                IsAnimatedBackgroundEnabledByDefault = GetDictValue<bool>(DatabaseParameters.IsAnimatedBackgroundEnabledByDefault)
            };
        }

        public RecurringTask GetRecurringTask(string name)
        {
            // Returns the first task whose Name matches exactly, or null when none does.
            return Entities.RecurringTasks.Where(k => k.Name == name).FirstOrDefault();
        }

        /// <summary>
        /// The key is the enum member's name. If a DatabaseParameters member is renamed, its stored
        /// value stays under the old key and is no longer read.
        /// </summary>
        public void SetDictValue<T>(DatabaseParameters id, T value)
        {
            PrivateSetDictValue<T>(id.ToString(), value);
        }

        private void PrivateSetDictValue<T>(string id, T value)
        {
            // An existing tracked entry is changed in place. Otherwise a new entry is created and
            // stamped with the current UTC time.
            var keyvalue = Entities.KeyValueEntries.FirstOrDefault(k => k.Id == id);
            if (keyvalue != null)
            {
                // The comparison is on the serialized JSON, so two values of any type count as
                // equal when their text forms match.
                var newValue = value.ToJson();
                if (keyvalue.Value == newValue)
                {
                    // If value haven't been changed in database, do pass
                    // this check prevent to log database writes unnecessarily.
                    return;
                }

                keyvalue.Value = value.ToJson();
                // LastChange is set only here and at creation, and it is what GetDictDate reports.
                keyvalue.LastChange = DateTime.UtcNow;
            }
            else
            {
                keyvalue = KeyValueEntry.CreateKeyValueEntry(id, DateTime.UtcNow);
                keyvalue.Value = value.ToJson();

                // AddOrUpdate from Entity Framework migrations inserts the entry, or updates the
                // row with the same key if one is already stored.
                Entities.KeyValueEntries.AddOrUpdate(keyvalue);
            }
        }

        public string GetDictValue(DatabaseParameters id)
        {
            return PrivateGetDictValue<string>(id.ToString());
        }

        public T GetDictValue<T>(DatabaseParameters id)
        {
            return PrivateGetDictValue<T>(id.ToString());
        }

        public void AddFolder(Folder folder)
        {
            // Empty credentials become null so that CompareFolderValues treats a blank and a
            // missing name or password as the same folder.
            if (String.IsNullOrEmpty(folder.UserName))
            {
                folder.UserName = null;
            }

            if (String.IsNullOrEmpty(folder.UserPassword))
            {
                folder.UserPassword = null;
            }

            Entities.Folders.Add(folder);
        }

        private T PrivateGetDictValue<T>(string id)
        {
            string s = (from k in Entities.KeyValueEntries
                        where k.Id == id
                        select k.Value).FirstOrDefault();
            // A missing key gives null, and default(T) is returned without parsing: false for
            // bool, 0 for int, null for string.
            if (s == null)
            {
                return default(T);
            }
            // ServiceStack parses the stored JSON text into T.
            return s.FromJson<T>();
        }

        public DateTime GetDictDate(DatabaseParameters id)
        {
            return PrivateGetDictDate(id.ToString());
        }

        private DateTime PrivateGetDictDate(string id)
        {
            // Returns the entry's LastChange, or DateTime.MinValue when the key is absent, because
            // FirstOrDefault on a DateTime projection yields the default value.
            return (from k in Entities.KeyValueEntries
                    where k.Id == id
                    select k.LastChange).FirstOrDefault();
        }

        public CultureInfo GetCulture()
        {
            // A missing Language entry passes null, which the CultureInfo constructor rejects with
            // ArgumentNullException.
            return new CultureInfo(GetDictValue(DatabaseParameters.Language));
        }

        public Folder[] GetFolders()
        {
            return Entities.Folders.ToArray();
        }

        public void SetFolders(Folder[] newFolders)
        {
            // The stored folders are captured before any change, so the diff below compares
            // against the original set.
            var existing = Entities.Folders.ToArray();

            // Normalization has to run before the diff, because the comparison uses plain equality
            // and an empty string does not equal null.
            foreach (var folder in newFolders)
            {
                if (String.IsNullOrEmpty(folder.UserName))
                {
                    folder.UserName = null;
                }

                if (String.IsNullOrEmpty(folder.UserPassword))
                {
                    folder.UserPassword = null;
                }
            }

            // Example: stored {A, B} and incoming {B2, C}, where B2 equals B in every compared
            // field. A is removed, C is added and B stays as it is; B2 itself is never attached.
            // Changing any compared field, such as a password, makes a folder count as one removal
            // plus one addition.
            var removedFolders = existing.Where(e => !newFolders.Any(n => CompareFolderValues(e, n))).ToList();
            var addedFolders = newFolders.Where(n => !existing.Any(e => CompareFolderValues(e, n))).ToList();

            if (removedFolders.Any())
            {
                Entities.Folders.RemoveRange(removedFolders);
            }

            if (addedFolders.Any())
            {
                // Incoming folders that match no stored folder are all added, including repeated
                // copies of the same values.
                Entities.Folders.AddRange(addedFolders);
            }
        }

        /// <summary>
        /// Only these eight properties decide whether two folders are the same, and every other
        /// property is ignored. For user name and password, string == is ordinal and
        /// case-sensitive.
        /// </summary>
        private bool CompareFolderValues(Folder current, Folder other)
        {
            if (current.Domain != other.Domain)
            {
                return false;
            }

            if (current.StorageId != other.StorageId)
            {
                return false;
            }

            if (current.Path != other.Path)
            {
                return false;
            }

            if(current.UserName != other.UserName)
            {
                return false;
            }

            if(current.UserPassword != other.UserPassword)
            {
                return false;
            }

            if (current.Host != other.Host)
            {
                return false;
            }

            if (current.Type != other.Type)
            {
                return false;
            }

            if (current.VolumeLabel != other.VolumeLabel)
            {
                return false;
            }

            return true;
        }
    }
}
