/*
 * EF6 DbContext over a SQLite connection, exposing one DbSet per mapped table, raw SQL helpers,
 * paging and a JSON key-value store. Create builds a ConcreteEntities that owns the connection it
 * is given, and that subclass carries the attribute that makes EF use SQLiteConfiguration.
 * Commands logged by SaveChangesFormatter are collected through AddCommandToDispose and disposed
 * at the end of Dispose, after the connection and the base context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using Renvetec.Framework;
using Renvetec.Models.Configuration;
using Renvetec.Models.Schema;
using ServiceStack;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Spatial;
using System.Data.SQLite;
using System.Reflection;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite.EF6;

namespace Renvetec.Models
{
    /// <summary>
    /// Entities is abstract, so this subclass is the type that gets instantiated; its attribute
    /// makes EF load SQLiteConfiguration for this context.
    /// </summary>
    [DbConfigurationType(typeof(SQLiteConfiguration))]
    public class ConcreteEntities : Entities
    {
        public ConcreteEntities(DbConnection existingConnection, bool contextOwnsConnection, ISqlCacheRepository sqlCacheRepository)
            : base(existingConnection, contextOwnsConnection, sqlCacheRepository)
        {
            
        }
    }

    public abstract class Entities : DbContext, IDisposable
    {
        public ISqlCacheRepository SqlCacheRepository { get; private set; }

        /// <summary>
        /// Passes contextOwnsConnection as true, so disposing the context also disposes the
        /// connection given here.
        /// </summary>
        public static Entities Create(DbConnection connection, ISqlCacheRepository sqlCacheRepository)
        {
            return new ConcreteEntities(connection, true, sqlCacheRepository);
        }

        /// <summary>
        /// Commands stay in this list until Dispose disposes them.
        /// </summary>
        private readonly List<DbCommand> _toDispose = new List<DbCommand>();

        protected Entities(DbConnection existingConnection, bool contextOwnsConnection, ISqlCacheRepository sqlCacheRepository) : base(existingConnection, contextOwnsConnection)
        {
            SqlCacheRepository = sqlCacheRepository;
        }

        /// <summary>
        /// Null when the connection is not a SQLiteConnection, which Dispose checks before closing.
        /// </summary>
        private SQLiteConnection Db
        {
            get { return Database.Connection as SQLiteConnection; }
        }

        /// <summary>
        /// Counts the whole query first, then applies Skip only when start &gt; 0 and Take only
        /// when take &gt; 0; with 25 rows, start 10 and take 5, total is 25 and rows 10 to 14 come
        /// back, while take 0 returns every row from start on.
        /// </summary>
        public static IQueryable<T> GetSubElements<T>(IQueryable<T> query, int start, int take, out int total) where T : class
        {
            total = Queryable.Count(query);

            if (start > 0)
                query = Queryable.Skip(query, start);

            if (take > 0)
                query = Queryable.Take(query, take);

            return query;
        }

        public DbSet<Button> Buttons { get; set; }
        public DbSet<Category> Categories { get; set; }
        public DbSet<Item> Items { get; set; }
        public DbSet<ItemCategory> ItemsCategories { get; set; }
        public DbSet<KeyValueEntry> KeyValueEntries { get; set; }
        public DbSet<Link> Links { get; set; }
        public DbSet<Menu> Menus { get; set; }
        public DbSet<Person> Peoples { get; set; }

        public DbSet<PlayInfo> PlayInfos { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<Video> Videos { get; set; }
        public DbSet<TrueMediaInfo> TrueMediaInfos { get; set; }
        public DbSet<DeletedMedia> DeletedMedias { get; set; }
        public DbSet<Folder> Folders { get; set; }
        public DbSet<Scraper> Scrapers { get; set; }
        public DbSet<Account> Accounts { get; set; }
        public DbSet<MediaScasError> MediaScasError { get; set; }
        public DbSet<RecurringTask> RecurringTasks { get; set; }

        public DbSet<ItemFromNextView> ListNextView { get; set; }
        public DbSet<Module> Modules { get; set; }
        public DbSet<SearchPeople> SearchPeople { get; set; }
        public DbSet<StreamableVideo> StreamableVideo { get; set; }

        /// <summary>
        /// The groups (sagas and custom groups) among the items
        /// </summary>
        public IQueryable<Item> Groups
        {
            get { return Items.Where(item => item.Type == Common.ItemType.CustomGroup); }
        }

        /// <summary>
        /// Rebuilds a SQLiteParameter from each logged parameter with its name, DbType and value,
        /// then runs the command and returns EF's result; a null Parameters array runs the command
        /// with no parameters.
        /// </summary>
        public int ExecuteSqlCommand(SqlCommandLog sqlCommandLog)
        {
            var sqlParameters = new List<object>();
            if (sqlCommandLog.Parameters != null)
            {
                foreach (var par in sqlCommandLog.Parameters)
                {
                    var sqlParameter = new SQLiteParameter(par.Name, par.DbType);
                    sqlParameter.Value = par.GetValue();
                    sqlParameters.Add(sqlParameter);
                }
            }
            return Database.ExecuteSqlCommand(sqlCommandLog.SqlCommand, sqlParameters.ToArray());
        }

        public int ExecuteSqlCommand(string cmd, params SQLiteParameter[] parameters)
        {
            // A null params array is replaced by an empty one before it reaches EF.
            return Database.ExecuteSqlCommand(cmd, parameters ?? new SQLiteParameter[0]);
        }

        
        public void VacuumDatabase()
        {
            // SQLite cannot run VACUUM inside a transaction, so DoNotEnsureTransaction stops EF
            // from wrapping the command in one.
            Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
        }

        /// <summary>
        /// Returns a deferred query; the SQL runs only when the result is enumerated.
        /// </summary>
        public DbRawSqlQuery<T> SqlQuery<T>(string cmd)
        {
            return Database.SqlQuery<T>(cmd);
        }

        /// <summary>
        /// Entities lists IDisposable again, so using blocks and IDisposable calls reach this
        /// method. The order is fixed: close and dispose the SQLite connection, dispose the base
        /// context, dispose every collected command, then force a full garbage collection and wait
        /// for pending finalizers.
        /// </summary>
        public virtual void Dispose()
        {
           
            if (Db != null)
            {
                Db.Close();
                Db.Dispose();
            }

            base.Dispose();

            foreach (var cmd in _toDispose)
            {
                cmd.Dispose();
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
       
        /// <summary>
        /// Upserts one key-value row holding value serialized by ServiceStack's ToJson. An existing
        /// row is left untouched when its JSON already matches, so LastChange moves only on a real
        /// change, while a new row is stamped with the current UTC time. Nothing is saved here; the
        /// change waits for SaveChanges.
        /// </summary>
        protected void PrivateSetDictValue<T>(string id, T value)
        {
            // The row comes back tracked, so assigning its properties below is enough for
            // SaveChanges to write them.
            var dbKV = Queryable.FirstOrDefault(KeyValueEntries, k => k.Id == id);
            if (dbKV != null)
            {
                var tmp = value.ToJson();
                if (dbKV.Value == tmp)
                    return;
                dbKV.Value = value.ToJson();
                dbKV.LastChange = DateTime.UtcNow;
            }
            else
            {
                dbKV = KeyValueEntry.CreateKeyValueEntry(id, DateTime.UtcNow);
                dbKV.Value = value.ToJson();

                DbSetMigrationsExtensions.AddOrUpdate(KeyValueEntries, dbKV);
            }
        }

        public void Rollback()
        {
            // Calls SQLiteConnection.Cancel, which interrupts a command running on this
            // connection.
            Db.Cancel();
        }

        /// <summary>
        /// Called by SaveChangesFormatter.Executed for each executed command; a failure to add is
        /// logged through LogFormater with the command text instead of being thrown.
        /// </summary>
        public void AddCommandToDispose(DbCommand command)
        {
            try
            {
                _toDispose.Add(command);
            }
            catch (Exception ex)
            {
                LogFormater.LogMessage(LogType.Error, "" , "", ex, new List<string> {"Command : " + command?.CommandText});
            }
        }
    }

    /// <summary>
    /// Lets callers write query.GetSubElements(...), with the same counting and paging as
    /// Entities.GetSubElements.
    /// </summary>
    public static class QueryableExtension
    {
        /// <summary>
        /// A page of the query, and the total number of its elements
        /// </summary>
        public static IQueryable<T> GetSubElements<T>(this IQueryable<T> query, int start, int take, out int total) where T : class
        {
            return Entities.GetSubElements(query, start, take, out total);
        }
    }
}
