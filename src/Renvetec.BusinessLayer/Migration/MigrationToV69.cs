/*
 * Splits the combined "4K HDR" definition into two fields. After CreateTable for Video and
 * TrueMediaInfo, each matching Video gets VideoDefinition "4K" and HDR "HDR", and each matching
 * TrueMediaInfo gets the same pair in its True fields. One SaveChanges writes both sets.
 */
using System.Linq;
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    /// <summary>
    /// Updates tables with new version
    /// </summary>
    public class MigrationToV69 : MigrationTask
    {

        public override int DbVersion
        {
            get { return 69; }
        }

        public override bool SetVersion
        {
            get { return true; }
        }

        protected override void DoWork()
        {
            // Both CreateTable calls come before the queries that read and set HDR and TrueHDR.
            CreateTable<Video>();         
            CreateTable<TrueMediaInfo>();         
            
            // The match is on the exact string, so a value with different spacing is left as it
            // is.
            var videos = Repository.Entities.Videos.Where(video => video.VideoDefinition == "4K HDR");

            foreach (var video in videos)
            {
                video.VideoDefinition = "4K";
                video.HDR = "HDR";
            }

            var trueMediaInfos = Repository.Entities.TrueMediaInfos.Where(video => video.TrueVideoDefinition == "4K HDR");

            foreach (var trueMediaInfo in trueMediaInfos)
            {
                trueMediaInfo.TrueVideoDefinition = "4K";
                trueMediaInfo.TrueHDR = "HDR";
            }
                        
            Repository.SaveChanges();            
        }
    }
}
