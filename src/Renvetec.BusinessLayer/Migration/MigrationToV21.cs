/*
 * Calls CreateTable for the Item model and saves. Unlike the neighbouring steps, the caller
 * chooses the SetVersion value.
 */
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Models;

namespace Renvetec.BusinessLayer.Migration
{
    class MigrationToV21 : MigrationTask
    {
        private bool _setVersion;

        /// <summary>
        /// setVersion defaults to true, so a parameterless construction behaves like the other
        /// steps. Passing false makes SetVersion report false.
        /// </summary>
        public MigrationToV21(bool setVersion = true)
        {
            _setVersion = setVersion;
        }

        public override bool SetVersion { get { return _setVersion; } }

        public override int DbVersion
        {
            get { return 21; }
        }

        protected override void DoWork()
        {
            CreateTable<Item>();
            Repository.SaveChanges();
        }
    }
}
