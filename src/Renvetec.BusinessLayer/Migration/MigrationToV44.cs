/*
 * Builds an FTS4 full-text table, SearchPeople, that holds each video's Id, actors and directors.
 * It fills the table from existing videos and adds three triggers on Videos so that inserts,
 * deletes and updates are mirrored. The whole script runs through a single LaunchSqlRequest call.
 */
using Renvetec.Common.Database;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Framework;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV44 : MigrationTask
    {
        public override int DbVersion
        {
            get { return 44; }
        }

        public override bool SetVersion { get { return true; } }

        protected override void DoWork()
        {
            // Create the people search table and keep it in sync with videos
            LaunchSqlRequest("DROP TABLE IF EXISTS SearchPeople;\r\n" +
                "                CREATE VIRTUAL TABLE SearchPeople USING fts4(Id UNIQUEIDENTIFIER, Actors, Directors);\r\n" +
                "\r\n" +
                "                INSERT INTO SearchPeople (Id, Actors, Directors)\r\n" +
                "                SELECT Videos.Id, Videos.Actors, Videos.Directors FROM Videos\r\n" +
                "                JOIN Items on Videos.Id = Items.Id;\r\n" +
                "\r\n" +
                "                CREATE TRIGGER [AFTER_INSERT_VIDEO] AFTER INSERT ON [Videos] FOR EACH ROW\r\n" +
                "                BEGIN\r\n" +
                "                  INSERT INTO [SearchPeople]\r\n" +
                "                    (\r\n" +
                "                    [Id], \r\n" +
                "                    [Actors], \r\n" +
                "                    [Directors])\r\n" +
                "                    VALUES ([NEW].[Id], [NEW].[Actors], [NEW].[Directors]);\r\n" +
                "                END;\r\n" +
                "\r\n" +
                "                CREATE TRIGGER [AFTER_DELETE_VIDEO] AFTER DELETE ON [Videos] FOR EACH ROW\r\n" +
                "                BEGIN\r\n" +
                "                  DELETE FROM\r\n" +
                "                    [SearchPeople]\r\n" +
                "                  WHERE\r\n" +
                "                    [SearchPeople].[Id] = [OLD].[Id];\r\n" +
                "                END;\r\n" +
                "\r\n" +
                "                CREATE TRIGGER [AFTER_UPDATE_VIDEO] AFTER UPDATE ON [Videos] FOR EACH ROW\r\n" +
                "                BEGIN\r\n" +
                "                  UPDATE\r\n" +
                "                    [SearchPeople]\r\n" +
                "                  SET\r\n" +
                "                    [Actors] = [NEW].[Actors], \r\n" +
                "                    [Directors] = [NEW].[Directors]\r\n" +
                "                  WHERE\r\n" +
                "                    [Id] = [OLD].[Id];\r\n" +
                "                END;\r\n" +
                "            ");

            Repository.SaveChanges();
        }

    }
}
