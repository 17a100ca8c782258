using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Tasks.Scanning;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.DataAccessLayer.Tasks;
using Renvetec.Models;
using Renvetec.Models.Common;

namespace Renvetec.BusinessLayer.Migration
{
    internal class MigrationToV38 : MigrationTask
    {
        public override int DbVersion => 38;

        public override bool SetVersion => true;
    }
}
