/*
 * Calls CreateTable for Item, then runs raw SQL. The SQL adds a type 3 link from the parent of
 * each type 2 link to every child linked under that link's child.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV37 : MigrationTask
    {
        public override int DbVersion => 37;

        public override bool SetVersion => true;

        protected override void DoWork()
        {
            CreateTable<Item>();

            // The Id is built from random hex groups of 8-4-4-4-12 digits inside braces. Position
            // is serie.Position * 1000 + saison.Position, so positions 2 and 5 give 2005, which
            // keeps order while the inner position stays below 1000. The INSERT has no column
            // list, so the SELECT order must match the Links columns.
            LaunchSqlRequest("INSERT INTO LINKS\r\n" +
                             "                             SELECT '{' || hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) ||  '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)) || '}'\r\n" +
                             "                                          AS Id, serie.ParentId, saison.childId, serie.Position * 1000 + saison.Position, 3\r\n" +
                             "                                   FROM Links serie\r\n" +
                             "                                   JOIN Links saison ON saison.ParentId = serie.ChildId\r\n" +
                             "                                   WHERE serie.Type = 2\r\n" +
                             "                             ");

            Repository.SaveChanges();
        }
    }
}
