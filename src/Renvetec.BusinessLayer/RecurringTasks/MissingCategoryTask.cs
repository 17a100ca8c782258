/*
 * Recurring task that finds TV shows and movies with no category and asks a category scraper for
 * their categories. The public Execute gathers both lists of id and title pairs and sizes the
 * progress counter to their combined length. It then runs the private Execute once per list with
 * the matching scraper from the scrap settings. Both passes share one repository and one TaskItem,
 * so progress carries on across them. All new item-category links are saved together at the end.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Renvetec.Api.Common;
using Renvetec.BusinessLayer.Scrap;
using Renvetec.BusinessLayer.Tasks;
using Renvetec.Common.Scrap.Scraper;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;
using Renvetec.Models.Common;
using ScraperName = Renvetec.Models.Common.ScraperName;
using Renvetec.ScraperIdsManagement;

namespace Renvetec.BusinessLayer.RecurringTasks
{
    public class MissingCategoryTask : RecurringTasks
    {
        protected override TaskType Type { get { return TaskType.MissingCategory; } }
        protected override TimeSpan DefaultTimeSpan { get { return TimeSpan.Zero; } }

        public override async Task Execute(UserPaths userPaths, TaskItem taskItem)
        {
            using (var repository = new Repository(userPaths))
            {
                var series = repository.ItemRepository.GetItemIdWithoutCategories(Renvetec.Models.Common.ItemType.TVShow);
                var movies = repository.ItemRepository.GetItemIdWithoutCategories(Renvetec.Models.Common.ItemType.Movie);
                var settingScrap = SettingScrapFactory.Create(repository);

                // With 3 shows and 5 movies, MaxValue is 8, and CurrentValue starts at 0 for the
                // first pass.
                taskItem.MaxValue = series.Length + movies.Length;
                taskItem.CurrentValue = 0;

                await Execute(repository, series, settingScrap.TVShowCategopryScraper, taskItem);
                await Execute(repository, movies, settingScrap.MovieCategopryScraper, taskItem);

                await repository.SaveChangesAsync();
            }
        }

        private async Task Execute(Repository repository, Tuple<Guid, string>[] items, ICategoryScraper categoryScraper, TaskItem taskItem)
        {
            // The culture is read once per list, and its two-letter language code is sent to the
            // scraper for every item.
            CultureInfo culture = repository.SettingsRepository.GetCulture();

            foreach (Tuple<Guid, string> keyValuePair in items)
            {
                Guid id = keyValuePair.Item1;
                string itemTitle = keyValuePair.Item2;

                // Progress advances before any of the skips below, so skipped items still count;
                // in the example above CurrentValue ends at 8.
                taskItem.CurrentValue++;
                taskItem.Info = itemTitle;
                taskItem.Update();

                Scraper scraper = ScraperIdsController.Instance.GetScraperByItemId(repository, id);

                // An item with no known scraper id, a missing item record or a null category
                // result is skipped without links.
                if (scraper == null)
                    continue;

                ScraperName scraperName = ScraperNameConverter.Instance.StringScraperNameToEnum(scraper.ScraperName);

                Item item = repository.ItemRepository.GetItem(id);

                if (item == null)
                    continue;

                string[] categoriesId = await categoryScraper.GetCategories(scraper.ScraperId, culture.TwoLetterISOLanguageName, item.Type.To<Renvetec.Api.Common.ItemType>(), scraperName);

                if (categoriesId == null)
                    continue;

                foreach (string categoryId in categoriesId)
                {
                    // One scraper category id can match several database categories. A link with a
                    // fresh id is created for each match and stays pending until the caller saves.
                    foreach (Guid categoryDbId in repository.CategoryRepository.MatchByScraperRef(categoryId))
                    {
                        var itemCategory = new ItemCategory()
                        {
                            Id = Guid.NewGuid(),
                            ItemId = id,
                            CategoryId = categoryDbId
                        };
                        repository.CategoryRepository.CreateItemCategory(itemCategory);
                    }
                }
            }
        }
    }
}
