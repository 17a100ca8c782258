/*
 * Opens a repository scoped to one user's collection, reads the active counts of movies, TV shows,
 * seasons, episodes, groups and movies in the 3D and 4K categories into one statistics result, and
 * disposes the repository before the caller gets the result.
 */
using Renvetec.Api.Common;
using Renvetec.Api.Common.Results;
using Renvetec.DataAccessLayer.Repositories;
using System;

namespace Renvetec.BusinessLayer.Collections
{
  public static  class CollectionsStatsHelper
    {
        public static GetStatisticsCollectionResult GetListStatistics(Guid userId, string collection)
        {
            var result = new GetStatisticsCollectionResult();
            // The result starts as NotImplemented and becomes Success only after every count has
            // been read; if a count call throws, no result is returned at all.
            result.ErrorCode = ErrorCode.NotImplemented;
            using (var repository = new Repository(new UserPaths(userId, collection)))
            {
                result.MovieCount = repository.ItemRepository.GetNbActiveMoviesInDatabase();
                result.TvShowsCount = repository.ItemRepository.GetNbActiveTvShowsInDatabase();
                result.SeasonsCount = repository.ItemRepository.GetNbActiveTvShowsSeasonInDatabase();
                result.EpisodesCount = repository.ItemRepository.GetNbActiveTvShowsEpisodesInDatabase();
                result.SagasCount = repository.ItemRepository.GetNbActiveGroupInDatabase();
                result.MoviesInCategories3dCount = repository.CategoryRepository.GetNbActiveMoviesIn3dCategory();
                result.MoviesInCategories4kCount = repository.CategoryRepository.GetNbActiveMoviesIn4kCategory();
                
                result.ErrorCode = ErrorCode.Success;

                return result;
            }
        }
    }
}
