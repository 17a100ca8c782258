/*
 * Gives each repository access to the shared Repository aggregate and, through it, to the logger,
 * the Entities store and every sibling repository.
 */
using ServiceStack.Logging;
using Renvetec.Models;

namespace Renvetec.DataAccessLayer.Repositories
{
    public abstract class RepositoryBase
    {
        /// <summary>
        /// Every protected property reads through this reference on each access, so a repository
        /// always sees whatever Entities and sibling repositories this Repository currently
        /// exposes.
        /// </summary>
        private readonly Repository _repository;

        protected RepositoryBase(Repository repository)
        {
            _repository = repository;
        }

        protected ILog Log => _repository.Log;

        protected ItemRepository ItemRepository => _repository.ItemRepository;

        protected LinkRepository LinkRepository => _repository.LinkRepository;

        protected VideoRepository VideoRepository => _repository.VideoRepository;

        protected CategoryRepository CategoryRepository => _repository.CategoryRepository;

        protected MenuRepository MenuRepository => _repository.MenuRepository;

        protected MediaScasErrorRepository MediaScasErrorRepository => _repository.MediaScasErrorRepository;

        protected SettingsRepository SettingRepository => _repository.SettingsRepository;

        protected Entities Entities => _repository.Entities;

        protected ModuleRepository ModuleRepository => _repository.ModuleRepository;

        public Repository Repository => _repository;
    }
}
