/*
 * Adds two composite indexes through AlterTableCreateIndexColumn: ItemCategories on ItemId then
 * CategoryId, and Links on ChildId then Type.
 */
using System;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    public class MigrationToV20 : DataAccessLayer.Migrations.MigrationTask
    {
        public override bool SetVersion => true;

        public override int DbVersion => 20;

        protected override void DoWork()
        {
            //manually Index
            AlterTableCreateIndexColumn("itemIndex", "ItemCategories", new[] { "ItemId", "CategoryId" } );
            // Because ChildId leads, lookups on ChildId alone, like those in version 19, can use
            // this index.
            AlterTableCreateIndexColumn("linkIndex", "Links", new[] { "ChildId", "Type" });
        }
    }
}
