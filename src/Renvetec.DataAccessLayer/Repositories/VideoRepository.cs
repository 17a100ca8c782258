/*
 * Uses the Entities context from the base class to add and look up videos, scraper records and
 * media-info records, and to build path lists, path/hash pairs and duplicate reports. Most queries
 * join Videos to Items on their shared Id, so an item's IsDisabled flag and Type decide which
 * videos count as active movies, custom media or TV episodes. The create methods only add the
 * object to its set and return the same instance. GetAllDuplicates merges the movie and episode
 * duplicate queries into one dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.DataAccessLayer.Repositories
{
    /// <summary>
    /// This class manage all video operations on database
    /// </summary>
    public class VideoRepository : RepositoryBase
    {
        internal VideoRepository(Repository repository)
            : base(repository)
        {

        }
        public Video CreateVideo(Video newVideo)
        {
            // Only adds the entity to the Videos set; no save is made in this method.
            Entities.Videos.Add(newVideo);
            return newVideo;
        }

        public Scraper CreateScraper(Scraper newScraper)
        {
            Entities.Scrapers.Add(newScraper);
            return newScraper;
        }

        public TrueMediaInfo CreateTrueMediaInfo(TrueMediaInfo newTrueMediaInfos)
        {
            Entities.TrueMediaInfos.Add(newTrueMediaInfos);
            return newTrueMediaInfos;
        }

        public TrueMediaInfo GetTrueMediaInfos(Guid id)
        {
            // SingleOrDefault returns null when nothing matches and throws if more than one record
            // has this TrueId.
            return Entities.TrueMediaInfos.Where(k => k.TrueId == id).SingleOrDefault();
        }

        public Video GetVideo(Guid videoGuid)
        {
            // FirstOrDefault gives null when no video has this Id.
            return
                Entities.Videos.Where(g => g.Id == videoGuid)
                    .FirstOrDefault();
        }

        public Video[] GetVideosFromPath(string path)
        {
            return Entities.Videos.Where(g => g.Path == path).ToArray();
        }

        public Video[] GetVideosFromHash(string hash)
        {
            // A null, empty or whitespace hash, or this exact literal, returns an empty array
            // without running a query.
            if (string.IsNullOrWhiteSpace(hash) || hash == "0000000000000000")
                return new Video[0];

            return Entities.Videos.Where(g => g.Hash == hash).ToArray();
        }

        public IEnumerable<Guid> GetVideosIdsFromHashs(HashSet<String> hashs)
        {
                // The query is deferred: it is built here but runs only when the caller enumerates
                // the result.
                return Entities.Videos.Where(video => hashs.Contains(video.Hash)).Select(video => video.Id);
        }

        /// <summary>
        /// This method  return all video of database
        /// </summary>
        /// <returns></returns>
        public Video[] GetAllVideo()
        {
            return Entities.Videos.Select(g => g).ToArray();
        }

        public Video[] GetAllVideoActived()
        {
            // Starts from Items that are not disabled and keeps the Video sharing each item's Id,
            // so videos without a matching enabled item are left out.
            return Entities.Items.Where(g => g.IsDisabled == false).Join(Entities.Videos, g => g.Id, a => a.Id, (g, a) => a).ToArray();
        }

        public string[] GetAddedMediaFromDate(DateTime dateTime)
        {
            // The date bound is inclusive: items modified exactly at dateTime are returned.
            return (from j in Entities.Videos 
                    join k in Entities.Items on j.Id equals k.Id 
                    where k.IsDisabled == false && k.Modification >= dateTime 
                    select j.Path).ToArray();
        }

        public string[] GetCustomList()
        {
            return (from j in Entities.Videos 
                    join k in Entities.Items on j.Id equals k.Id 
                    where k.IsDisabled == false && k.Type == ItemType.Custom 
                    select j.Path).ToArray();
        }

        public string[] GetMovieList()
        {
            return (from j in Entities.Videos 
                    join k in Entities.Items on j.Id equals k.Id 
                    where k.IsDisabled == false && k.Type == ItemType.Movie 
                    select j.Path).ToArray();
        }

        public string[] GetTvShowList()
        {
            return (from j in Entities.Videos 
                    join k in Entities.Items on j.Id equals k.Id 
                    where k.IsDisabled == false && k.Type == ItemType.TVShowEpisode 
                    select j.Path).ToArray();
        }

        public List<Video> GetEpisodesActive()
        {
            return (from j in Entities.Videos 
                    join k in Entities.Items on j.Id equals k.Id 
                    where !k.IsDisabled && k.Type == ItemType.TVShowEpisode 
                    select j).ToList();
        }

        public List<KeyValuePair<string, string>> GetListTvShowsMediaPathHash(List<Video> videos)
        {
            // A null list gives an empty result. Distinct compares the key and value of each pair,
            // so the same path with the same hash appears once, but the same path with two
            // different hashes stays twice.
            return videos == null
                ? new List<KeyValuePair<string, string>>()
                : videos.AsEnumerable()
                    .Select(k => new KeyValuePair<string, string>(k.Path, k.Hash)).Distinct()
                    .ToList();
        }

        public List<KeyValuePair<string, string>> GetListMoviesMediaPathHash()
        {
            // AsEnumerable moves the pair building and Distinct into memory after the database
            // join and filter have run.
            return (from j in Entities.Videos 
                    join k in Entities.Items on j.Id equals k.Id 
                    where k.IsDisabled == false && k.Type == ItemType.Movie 
                    select j).AsEnumerable().Select(k => new KeyValuePair<string, string>(k.Path, k.Hash)).Distinct().ToList();
        }

        public List<KeyValuePair<string, string>> GetListCustomsMediaPathHash()
        {
            return (from j in Entities.Videos 
                    join k in Entities.Items on j.Id equals k.Id 
                    where k.IsDisabled == false && k.Type == ItemType.Custom 
                    select j).AsEnumerable().Select(k => new KeyValuePair<string, string>(k.Path, k.Hash)).Distinct().ToList();
        }

        public Dictionary<string, Duplicate[]> GetDuplicateInMovies()
        {
            // Movies and custom media are grouped together by path, so a movie and a custom item
            // sharing one path count as duplicates; only groups with more than one entry are kept.
            return
                Entities.Videos.Join(Entities.Items, video => video.Id, item => item.Id, (video, item) => new {video, item}).
                    Where(h=> (h.item.Type==ItemType.Movie || h.item.Type == ItemType.Custom) && h.item.IsDisabled == false).
                    GroupBy(h => h.video.Path, h => new Duplicate(){Item = h.item, Video = h.video }).
                    Where(grps => grps.Count()>1).
                        ToDictionary(k => k.Key, k => k.ToArray());
        }

        public Dictionary<string, Duplicate[]> GetDuplicateInEpisodes()
        {
            return
                Entities.Videos.Join(Entities.Items, video => video.Id, item => item.Id, (video, item) => new { video, item }).
                    Where(h => h.item.Type == ItemType.TVShowEpisode && h.item.IsDisabled == false).
                    GroupBy(h => h.video.Path + " " + h.item.Position, h => new Duplicate() { Item = h.item, Video = h.video }).
                    Where(grps => grps.Count() > 1).
                        ToDictionary(k => k.Key, k => k.ToArray());
        }

        public Dictionary<string, Duplicate[]> GetAllDuplicates()
        {
            Dictionary<string, Duplicate[]> toReturn = new Dictionary<string, Duplicate[]>();

            // Dictionary.Add throws if a key is already present, so a movie path equal to an
            // episode key would stop the merge with an exception.
            foreach (var duplicate in GetDuplicateInMovies())
            {
                toReturn.Add(duplicate.Key, duplicate.Value);
            }

            foreach (var duplicate in GetDuplicateInEpisodes())
            {
                toReturn.Add(duplicate.Key, duplicate.Value); 
            }

            return toReturn;
        }

        public string[] GetDeletedMediaFromDate(DateTime dateTime)
        {
                // The date bound is inclusive, matching GetAddedMediaFromDate.
                return Entities.DeletedMedias.Where(k => k.DateTime >= dateTime).Select(k => k.Path).ToArray().ToArray();
        }

        public Guid[] GetVideoGuid(string[] pathArray)
        {
            // The HashSet constructor throws on a null array, and repeated paths in the input
            // collapse to one entry.
            var pathHashset = new HashSet<string>(pathArray);

            // Every video's Path and Id are loaded into memory, then filtered here by set lookup;
            // one Guid is added for each stored video whose path is in the set.
            var joins = Entities.Videos.Select(t => new { t.Path, t.Id }).ToArray();
            List<Guid> toReturn = new List<Guid>();
            for (int i = 0; i < joins.Length; i++)
            {
                if(pathHashset.Contains(joins[i].Path))
                    toReturn.Add(joins[i].Id);
            }
            return toReturn.ToArray();
        }

        public Video GetVideoFromPath(string path)
        {
            // When several videos share the path, only the first returned by the query is given;
            // null if none.
            return Entities.Videos.Where(f=> f.Path == path).FirstOrDefault();
        }

        public string GetHashFromItem(Guid Id)
        {
            // Returns null when no video has this Id.
            return Entities.Videos.Where(v => v.Id == Id).Select(v => v.Hash).FirstOrDefault();
        }
    }
}
