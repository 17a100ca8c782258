/*
 * Opens one user's collection database and hands out its repositories. The Entities context is
 * made on first access. That access checks whether a usable database file already exists, prepares
 * the SQL cache for this user and collection, and opens a SQLite connection. If a static
 * MigrationManager is set, it then updates the schema. Each repository is created on first use and
 * receives this Repository, so all of them reach the database through it. SaveChanges, Rollback
 * and the repository accessors all go through the Entities property, so any of them can trigger
 * the opening.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Renvetec.DataAccessLayer.Configuration;
using Renvetec.DataAccessLayer.Migrations;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Configuration;
using ServiceStack.Logging;

namespace Renvetec.DataAccessLayer.Repositories
{
    /// <summary>
    /// Access to the database of one user's collection: opens it on first use (and migrates it when asked,
    /// or when it is new) and gives its repositories.
    /// </summary>
    public class Repository : IDisposable
    {
        #region fields
        /// <summary>
        /// When set, the migrations run on every first open, even for a database that already
        /// exists.
        /// </summary>
        private readonly bool _lockedMigration;
        private readonly bool _create;
        /// <summary>
        /// Null until the Entities property is first read, and null again after Dispose.
        /// </summary>
        private Entities _entities;
        private ItemRepository _itemRepository;
        private SettingsRepository _settingsRepository;
        private CategoryRepository _categoryRepository;
        private ModuleRepository _moduleRepository;
        private VideoRepository _videoRepository;
        private MenuRepository _menuRepository;
        private MediaScasErrorRepository _mediaScasErrorRepository;
        private LinkRepository _linkRepository;
        private MediaRepository _mediaRepository;
        private GroupItemRepository _groupItemRepository;
        #endregion

        static Repository()
        {
            // The schema is built by the migrations only, never by EF's initializer.
            Database.SetInitializer<ConcreteEntities>(null);
        }

        /// <param name="userPaths">User and collection of the database</param>
        /// <param name="lockedMigration">Runs the migrations (under the database lease) when the database is opened</param>
        /// <param name="create">The collection is being created: its database is made and migrated</param>
        public Repository(IUserPaths userPaths, bool lockedMigration = false, bool create = false)
        {
            UserPaths = userPaths;
            _lockedMigration = lockedMigration;
            _create = create;
        }

        /// <summary>
        /// Shared by every Repository. While it is null, databases are opened without any migration
        /// step.
        /// </summary>
        public static MigrationManager MigrationManager { get; set; }

        public IUserPaths UserPaths { get; private set; }

        /// <summary>
        /// Called by the migrations with their name and their rank
        /// </summary>
        public Action<string, int> OnProgess { get; set; }

        /// <summary>
        /// A logger is fetched on every read and none is cached here.
        /// </summary>
        public ILog Log => LogHelper.GetLogger();

        public Entities Entities
        {
            get
            {
                if (_entities == null)
                {
                    // A 0-byte file (a download that failed) is no database
                    var preExist = File.Exists(UserPaths.DatabasePath) && new FileInfo(UserPaths.DatabasePath).Length > 0;
                    Directory.CreateDirectory(Path.GetDirectoryName(UserPaths.DatabasePath));

                    var sqlCacheRepository = ServiceLocator.Current.GetInstance<ISqlCacheRepository>();
                    // The cache is set up for this user and collection before the context is
                    // created with it.
                    sqlCacheRepository.Init(UserPaths.UserId, UserPaths.Collection);
                    _entities = Entities.Create(ConnectionManager.GetSqliteConnection(UserPaths.DatabasePath, null), sqlCacheRepository);

                    if (MigrationManager != null)
                    {
                        // The migrations are requested when the lock flag or the create flag is
                        // set, or when there was no non-empty file. For example, a first open with
                        // no file passes true and preExist=false.
                        var result = MigrationManager.UpdateDataBase(this, _lockedMigration || _create || !preExist, preExist);
                        // A result other than Ok is only logged. The context is kept and returned
                        // anyway, so callers get no exception here.
                        if (result != OpenDatabase.Ok)
                        {
                            LogFormater.LogMessage(LogType.Error, UserPaths.UserId.ToString(), UserPaths.Collection, null,
                                new System.Collections.Generic.List<string> { "Ouverture de la base : " + result });
                        }
                    }
                }
                return _entities;
            }
        }

        #region repositories
        /// <summary>
        /// Created once and then reused. Every repository wraps this Repository instead of a
        /// context of its own.
        /// </summary>
        public ItemRepository ItemRepository => _itemRepository ?? (_itemRepository = new ItemRepository(this));

        public SettingsRepository SettingsRepository => _settingsRepository ?? (_settingsRepository = new SettingsRepository(this));

        public CategoryRepository CategoryRepository => _categoryRepository ?? (_categoryRepository = new CategoryRepository(this));

        public ModuleRepository ModuleRepository => _moduleRepository ?? (_moduleRepository = new ModuleRepository(this));

        public VideoRepository VideoRepository => _videoRepository ?? (_videoRepository = new VideoRepository(this));

        public MenuRepository MenuRepository => _menuRepository ?? (_menuRepository = new MenuRepository(this));

        public MediaScasErrorRepository MediaScasErrorRepository => _mediaScasErrorRepository ?? (_mediaScasErrorRepository = new MediaScasErrorRepository(this));

        public LinkRepository LinkRepository => _linkRepository ?? (_linkRepository = new LinkRepository(this));

        public MediaRepository MediaRepository => _mediaRepository ?? (_mediaRepository = new MediaRepository(this));

        public GroupItemRepository GroupItemRepository => _groupItemRepository ?? (_groupItemRepository = new GroupItemRepository(this));
        #endregion

        public int SaveChanges()
        {
            // Reading Entities here opens and possibly migrates the database if this is the first
            // access.
            return Entities.SaveChanges();
        }

        public Task<int> SaveChangesAsync()
        {
            return Entities.SaveChangesAsync();
        }

        public void Rollback()
        {
            Entities.Rollback();
        }

        public void Dispose()
        {
            if (_entities != null)
            {
                _entities.Dispose();
                // After Dispose, the next read of Entities opens a new context and goes through
                // the migration check again.
                _entities = null;
            }
        }
    }
}
