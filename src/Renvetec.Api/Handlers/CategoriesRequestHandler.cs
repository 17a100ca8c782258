/*
 * Handles category requests against one user's collection. Each method builds a UserPaths from the
 * request's key and collection and opens a Repository over it. It then calls the category, module
 * or item repositories and calls SaveChanges only after those calls report success. Every result
 * starts as ErrorCode.Error and is switched to Success only at the end, so any early return
 * reports failure. All methods except Get run under one static lock shared by every handler
 * instance, so only one of them runs at a time in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Models.Common;
using ItemType = Renvetec.Api.Common.ItemType;
using CategoryType = Renvetec.Models.Common.CategoryType;
using ModuleActionType = Renvetec.Models.Common.ModuleActionType;

namespace Renvetec.Api.Handlers
{
    public class CategoriesRequestHandler
    {
        /// <summary>
        /// Static, so every CategoriesRequestHandler instance shares this lock; Get is the only
        /// public method here that does not take it.
        /// </summary>
        static readonly object Lock = new object();

        /// <summary>
        /// Reads every category and maps each repository model onto the API Category type; the user
        /// id is passed in directly rather than read from an AuthKey on the request.
        /// </summary>
        public CategoriesResult Get(CategoriesRequest categoriesRequest, Guid userId)
        {

            var userPaths = new Renvetec.BusinessLayer.UserPaths(userId, categoriesRequest.Collection);
            // Stays Error unless the whole mapping loop finishes; an exception from the repository
            // propagates out instead of returning this result.
            var result = new CategoriesResult
            {
                ErrorCode = ErrorCode.Error
            };

            using (var repository = new Repository(userPaths))
            {
                var listCategories = new List<Common.Category>();
                var listModels = repository.CategoryRepository.GetCategories();

                foreach (var categoryModel in listModels)
                {
                    var category = new Common.Category
                    {
                        Id = categoryModel.Id,
                        Name = categoryModel.Name,
                        Type = (Renvetec.Api.Common.CategoryType)categoryModel.Type,
                        IconHash = categoryModel.IconHash,
                        BackIconHash = categoryModel.BackIconHash,
                        BackRollOverIconHash = categoryModel.BackRollOverIconHash,
                        IsDisabled = categoryModel.IsDisabled
                    };
                    listCategories.Add(category);
                }

                result.ListOfCategories = listCategories.ToArray();

                result.ErrorCode = ErrorCode.Success;
            }
            return result;
        }

        /// <summary>
        /// Creates a custom category and its module in one commit. Requests without an icon hash
        /// are rejected before any repository is opened. The category is placed after the current
        /// last one, e.g. a last position of 7 gives 8.
        /// </summary>
        public CreateCategoryResult Create(CreateCategoryRequest categoryRequest)
        {
            lock (Lock)
            {
                var result = new CreateCategoryResult
                {
                    ErrorCode = ErrorCode.Error
                };

                if (String.IsNullOrWhiteSpace(categoryRequest.IconHashCategory))
                    return result;

                var userPaths = new Renvetec.BusinessLayer.UserPaths(categoryRequest.AuthKey, categoryRequest.Collection);
                using (var repository = new Repository(userPaths))
                {
                    var createdCategory = repository.CategoryRepository.CreateCategory(categoryRequest.NameCategory, repository.CategoryRepository.GetLastPosition() + 1, CategoryType.Custom, categoryRequest.IconHashCategory,null,null);
                    // The next module position is computed the same way and narrowed to short; it
                    // is passed by ref, so CreateOrResetModule can change it.
                    short modulePosition = (short)(repository.ModuleRepository.GetLastModulePosition() + 1);
                    repository.ModuleRepository.CreateOrResetModule(createdCategory.Id, DateTime.MinValue, ref modulePosition, true,false,true, ModuleActionType.None);
                    // One SaveChanges covers both the new category and its module, so they are
                    // committed together.
                    repository.SaveChanges();

                    result.ErrorCode = ErrorCode.Success;
                    result.CategoryId = createdCategory.Id;
                    return result;
                }
            }
        }

        /// <summary>
        /// Custom categories are deleted outright, while other categories are only flagged disabled
        /// through SetIsDisabledValue. In both branches the associated module is removed and
        /// changes are saved only when the category step returned true; otherwise the result stays
        /// Error.
        /// </summary>
        public DeleteCategoryResult Delete(DeleteCategoryRequest categoryRequest)
        {
            lock (Lock)
            {
                var userPaths = new Renvetec.BusinessLayer.UserPaths(categoryRequest.AuthKey, categoryRequest.Collection);
                var result = new DeleteCategoryResult
                {
                    ErrorCode = ErrorCode.Error
                };
                using (var repository = new Repository(userPaths))
                {
                    var categoryId = categoryRequest.CategoryId;

                    if(repository.CategoryRepository.IsCustom(categoryId))
                    {
                        if (repository.CategoryRepository.Delete(categoryId))
                        {
                            repository.ModuleRepository.DeleteAssociatedModule(categoryId);
                            result.ErrorCode = ErrorCode.Success;
                            repository.SaveChanges();
                        }
                    }
                    else
                    {
                        if(repository.CategoryRepository.SetIsDisabledValue(categoryId, true))
                        {
                            repository.ModuleRepository.DeleteAssociatedModule(categoryId);
                            result.ErrorCode = ErrorCode.Success;
                            repository.SaveChanges();
                        }
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Delegates the rename and icon change to EditNameAndIcon and saves only when that call
        /// returns true.
        /// </summary>
        public EditCategoryResult Edit(EditCategoryRequest categoryRequest)
        {
            lock (Lock)
            {
                var userPaths = new Renvetec.BusinessLayer.UserPaths(categoryRequest.AuthKey, categoryRequest.Collection);
                var result = new EditCategoryResult
                {
                    ErrorCode = ErrorCode.Error
                };

                using (var repository = new Repository(userPaths))
                {
                    if (repository.CategoryRepository.EditNameAndIcon(categoryRequest.CategoryId,
                                                                      categoryRequest.NewCategoryName,
                                                                      categoryRequest.NewCategoryIcon))
                    {
                        repository.SaveChanges();
                        result.ErrorCode = ErrorCode.Success;
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Uses only the key and collection from the request; the single repository call decides
        /// success, and SaveChanges is skipped when it returns false.
        /// </summary>
        public ResetCategoryResult Reset(ResetCategoryRequest categoryRequest)
        {
            lock (Lock)
            {
                var userPaths = new Renvetec.BusinessLayer.UserPaths(categoryRequest.AuthKey, categoryRequest.Collection);
                var result = new ResetCategoryResult
                {
                    ErrorCode = ErrorCode.Error
                };

                using (var repository = new Repository(userPaths))
                {
                    if (repository.CategoryRepository.ResetClassicCategoryDisabled() == false)
                    {
                        return result;
                    }
                    repository.SaveChanges();

                    result.ErrorCode = ErrorCode.Success;
                    return result;
                }
            }
        }

        /// <summary>
        /// Applies the position changes in the order they appear in the request.
        /// </summary>
        public MoveCategoryResult Move(MoveCategoryRequest categoryRequest)
        {
            lock (Lock)
            {
                var userPaths = new Renvetec.BusinessLayer.UserPaths(categoryRequest.AuthKey, categoryRequest.Collection);
                var result = new MoveCategoryResult
                {
                    ErrorCode = ErrorCode.Error
                };

                using (var repository = new Repository(userPaths))
                {
                    foreach (var moveCategory in categoryRequest.ListCategoryMoved)
                    {
                        // Stops at the first position change that fails and returns Error without
                        // calling SaveChanges, so earlier changes from this loop are not saved by
                        // this method.
                        if (repository.CategoryRepository.ChangeCategoryPosition(moveCategory.Id, moveCategory.Position) == false)
                        {
                            return result;
                        }
                    }

                    repository.SaveChanges();

                    result.ErrorCode = ErrorCode.Success;
                    return result;
                }
            }
        }

        /// <summary>
        /// Replaces the categories linked to one item, then recomputes that item's parent
        /// categories.
        /// </summary>
        public CreateLinkCategoryResult CreateAndDeleteLink(CreateLinkCategoryRequest categoryRequest)
        {
            lock (Lock)
            {
                var userPaths = new Renvetec.BusinessLayer.UserPaths(categoryRequest.AuthKey, categoryRequest.Collection);
                var result = new CreateLinkCategoryResult
                {
                    ErrorCode = ErrorCode.Error
                };

                using (var repository = new Repository(userPaths))
                {
                    if (repository.CategoryRepository.SetCategoryLink(categoryRequest.NewLinks.ItemId, categoryRequest.NewLinks.ListCategoryLinked) == false)
                    {
                        return result;
                    }
                    // This first save commits the new links before RefreshParentCategories runs.
                    // If the refresh then fails, the links stay committed while the result reports
                    // Error.
                    repository.SaveChanges();

                    if(repository.ItemRepository.RefreshParentCategories(categoryRequest.NewLinks.ItemId) == false)
                    {
                        return result;
                    }
                    repository.SaveChanges();

                    result.ErrorCode = ErrorCode.Success;
                    return result;
                }
            }
        }

        /// <summary>
        /// Looks up the categories attached to an item, resolving through its TV show when the item
        /// is a season or an episode.
        /// </summary>
        public ItemCategoriesResult GetAssociatedCategoriesFromMedia(ItemCategoriesRequest mediaCategoriesRequest)
        {
            lock (Lock)
            {
                var userPaths = new Renvetec.BusinessLayer.UserPaths(mediaCategoriesRequest.AuthKey, mediaCategoriesRequest.Collection);
                var result = new ItemCategoriesResult
                {
                    ErrorCode = ErrorCode.Error
                };

                using (var repository = new Repository(userPaths))
                {
                    switch (mediaCategoriesRequest.Type)
                    {
                        case ItemType.Movie:
                        case ItemType.VideoYouTube:
                            result.AssociatedCategories = repository.CategoryRepository.GetItemCategoryByItemId(mediaCategoriesRequest.ItemId);
                            result.Id = mediaCategoriesRequest.ItemId;
                            break;
                        case ItemType.TVShow:
                            result.AssociatedCategories = repository.CategoryRepository.GetTvShowCategories(mediaCategoriesRequest.ItemId);
                            result.Id = mediaCategoriesRequest.ItemId;
                            break;
                        case ItemType.TVShowSeason:
                            result.AssociatedCategories = repository.CategoryRepository.GetTvShowCategoriesBySeasonId(mediaCategoriesRequest.ItemId);
                            // For seasons and episodes, Id is the parent show's id, not the id
                            // that was requested.
                            result.Id = repository.ItemRepository.GetTvShowIdFromSeasonId(mediaCategoriesRequest.ItemId);
                            break;
                        case ItemType.TVShowEpisode:
                            result.AssociatedCategories = repository.CategoryRepository.GetTvShowCategoriesByEpisodeId(mediaCategoriesRequest.ItemId);
                            result.Id = repository.ItemRepository.GetTvShowIdFromEpisodeId(mediaCategoriesRequest.ItemId);
                            break;
                        // Music, and any type not listed here, leaves AssociatedCategories and Id
                        // unset but still returns Success.
                        case ItemType.Music:
                            break;
                    }

                    result.ErrorCode = ErrorCode.Success;
                    return result;
                }
            }
        }


        
    }
}
