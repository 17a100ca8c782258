/*
 * Migration to database version 12 that calls CreateTable for Video and saves. It then normalises
 * the Container labels of videos whose container matches m2ts, vob, blu-ray or blu-ray 3d,
 * ignoring case. Finally it saves the renamed values.
 */
using System.Linq;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV12 : MigrationTask
    {
        public override bool SetVersion
        {
            get { return true; }
        }

        public override int DbVersion
        {
            get { return 12; }
        }

        protected override void DoWork()
        {
            CreateTable<Video>();
            // Saving here commits the table step before the Videos query below is run.
            Repository.SaveChanges();

            var videos = Repository.Entities.Videos
                .Select(k => new {k, container = k.Container.ToLower()})
                .Where(h => h.container == "m2ts" || h.container == "vob" || h.container == "blu-ray 3d" ||
                            h.container == "blu-ray")
                .Select(h => h.k);

            foreach (var video in videos)
            {
                // The switch lowercases again because the query returns the entities themselves,
                // not the lowercased projection. Only the four filtered values can reach this
                // point.
                switch (video.Container.ToLower())
                {
                    case "vob":
                        video.Container = "DVD";
                        break;
                    case "m2ts":
                    case "blu-ray 3d":
                    case "blu-ray":
                        // The test on Path is an ordinal, case-sensitive Contains. A path holding
                        // "Film 3D.m2ts" becomes "Blu-ray 3D", while "film 3d.m2ts" or any path
                        // without "3D" becomes "Blu-ray", even if the container was already
                        // "blu-ray 3d".
                        video.Container = video.Path.Contains("3D") ? "Blu-ray 3D" : "Blu-ray";
                        break;
                }
            }

            Repository.SaveChanges();
        }
    }
}
