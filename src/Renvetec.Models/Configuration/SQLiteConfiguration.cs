/*
 * EF6 configuration that wires Entity Framework to System.Data.SQLite: connections come from
 * SQLiteConnectionFactory, both provider names map to SQLite factories, and EF provider services
 * come from a non-public instance read by reflection. It also installs SaveChangesFormatter, which
 * EF uses when a context's Database.Log is set, so executed commands reach
 * Entities.AddCommandToDispose.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Reflection;

namespace Renvetec.Models.Configuration
{
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
            SetProviderFactory("System.Data.SQLite" ,SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // SQLiteProviderServices exposes its Instance field only non-publicly, so it is read
            // by reflection; if the type or field cannot be found, type or field is null and the
            // following lines throw.
            var type = System.Type.GetType("System.Data.SQLite.EF6.SQLiteProviderServices, System.Data.SQLite.EF6");
            var field = type.GetField("Instance", BindingFlags.Static | BindingFlags.NonPublic);
            
            SetProviderServices("System.Data.SQLite", (DbProviderServices)field.GetValue(null));
            SetDatabaseLogFormatter((context, writeAction) => new SaveChangesFormatter(context, writeAction));
        }
    }

    /// <summary>
    /// Treats its argument as a connection string and passes it straight to SQLiteConnection.
    /// </summary>
    public class SQLiteConnectionFactory : IDbConnectionFactory
    {
        public System.Data.Common.DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new SQLiteConnection(nameOrConnectionString);
        }
    }
}
