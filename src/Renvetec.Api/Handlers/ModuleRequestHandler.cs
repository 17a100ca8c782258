/*
 * Serves module calls of the API. Each method builds UserPaths from the request's AuthKey and
 * Collection, opens a disposable Repository over them, then reads or changes Module records and
 * reports an ErrorCode in a result object. The ErrorCode starts as WrongParameter and becomes
 * Success, or NotFound in the showcase lookup, only once the repository work runs without
 * throwing. Any exception is logged and leaves WrongParameter in place. Read methods return their
 * result, while write methods hand it to an optional callback. A module is shown as a ModuleButton
 * built from its associated button, or else from its associated category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.DataAccessLayer.Repositories;
using Renvetec.Framework;
using Renvetec.Models;

namespace Renvetec.Api.Handlers
{
    public class ModuleRequestHandler
    {
        /// <summary>
        /// Selects one subset of modules, drops those whose features the request disables, maps
        /// each remaining module to a ModuleButton and returns them sorted by Position.
        /// </summary>
        public ModulesResult GetModules(ModulesRequest modulesRequest)
        {
            var userPaths = new UserPaths(modulesRequest.AuthKey, modulesRequest.Collection);
            // If anything below throws, the caller gets this WrongParameter code with Modules left
            // unset.
            var getModulesResult = new ModulesResult {ErrorCode = ErrorCode.WrongParameter};
            try
            {
                using (var repository = new Repository(userPaths))
                {
                    var moduleButtons = new List<ModuleButton>();
                    Module[] modules;
                    // An unknown subset value throws ArgumentOutOfRangeException, which the catch
                    // below turns into a WrongParameter result.
                    switch (modulesRequest.ModuleRequestSubSet)
                    {
                        case ModuleRequestSubSet.EnabledModules:
                            modules = repository.ModuleRepository.GetModulesByDisabled(false);
                            break;
                        case ModuleRequestSubSet.DisabledModules:
                            modules = repository.ModuleRepository.GetModulesByDisabled(true);
                            break;
                        case ModuleRequestSubSet.ModuleMustBeAbleToBeInShowcase:
                            modules = repository.ModuleRepository.GetModulesShowcasable();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    foreach (Module module in modules)
                    {
                        // Files and Music modules appear only when the request enables the
                        // explorer and music features.
                        if (!modulesRequest.IsExplorerAndMusicEnabled &&
                            (module.Action == Renvetec.Models.Common.ModuleActionType.Files || module.Action == Renvetec.Models.Common.ModuleActionType.Music))
                        {
                            continue;
                        }
                            
                        // Trinnov modules appear only when the request enables Trinnov.
                        if (!modulesRequest.IsTrinnovEnabled && module.Action == Renvetec.Models.Common.ModuleActionType.Trinnov)
                        {
                            continue;
                        }

                        // An associated button takes precedence. The category is the fallback, and
                        // a module with neither is left out of the list.
                        var button = repository.ModuleRepository.GetAssociatedButton(module);
                        if (button == null)
                        {
                            var category = repository.CategoryRepository.GetAssociatedCategory(module);
                            if (category == null)
                            {
                                continue;
                            }
                            // The Action cast converts between the model enum and the API enum by
                            // underlying value. Default is sent as the Ticks of the module's
                            // Default DateTime.
                            moduleButtons.Add(new ModuleButton
                                {
                                    Id = category.Id,
                                    Icon = category.IconHash,
                                    Action = (ModuleActionType)module.Action,
                                    Text = category.Name,
                                    IsDisabled = module.IsDisabled,
                                    IsLegacy = module.IsLegacy,
                                    Default = module.Default.Ticks,
                                    Position = module.Position,
                                    Showcasable = module.CanBeInShowcase
                                });
                            continue;
                        }
                        
                        // With no button text, the label is the button's Uid and Vid joined by a
                        // dot.
                        moduleButtons.Add(new ModuleButton
                            {
                                Id = button.Id,
                                Icon = button.IconHash,
                                Action = (ModuleActionType)module.Action,
                                Text = string.IsNullOrEmpty(button.Text) ? button.Uid + "." + button.Vid : button.Text,
                                IsDisabled = module.IsDisabled,
                                IsLegacy = module.IsLegacy,
                                Default = module.Default.Ticks,
                                Position = module.Position,
                                Showcasable = module.CanBeInShowcase
                            });
                    }
                    // OrderBy is a stable sort, so modules with equal Position keep the order in
                    // which the repository returned them.
                    getModulesResult.Modules = moduleButtons.OrderBy(k=>k.Position).ToArray();
                }
                // Success is set only after the using block has disposed the repository without an
                // exception.
                getModulesResult.ErrorCode = ErrorCode.Success;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Fail to get modules", e);
            }
            return getModulesResult;
        }

        /// <summary>
        /// Looks up the showcase module and returns it as a single button. Action is fixed to
        /// StartMenu for a button and StartCategory for a category, instead of the module's own
        /// action.
        /// </summary>
        public ModuleShowcaseResult GetShowcaseModule(ModuleShowcaseRequest moduleShowcaseRequest)
        {
            var userPaths = new UserPaths(moduleShowcaseRequest.AuthKey, moduleShowcaseRequest.Collection);
            var moduleShowcaseResult = new ModuleShowcaseResult {ErrorCode = ErrorCode.Success};
            // This overwrites the Success set just above, so the code returned on an exception is
            // WrongParameter.
            moduleShowcaseResult.ErrorCode = ErrorCode.WrongParameter;
            try
            {
                using (var repository = new Repository(userPaths))
                {
                    Module module = repository.ModuleRepository.GetShowcaseModule();
                    if (module != null)
                    {
                        Renvetec.Models.Button button = repository.ModuleRepository.GetAssociatedButton(module);
                        if (button != null)
                        {
                            moduleShowcaseResult.ModuleShowcase = new ModuleButton
                                {
                                    Id = button.Id,
                                    Icon = button.IconHash,
                                    Action = ModuleActionType.StartMenu,
                                    Text = string.IsNullOrEmpty(button.Text) ? button.Uid + "." + button.Vid : button.Text,
                                    IsDisabled = module.IsDisabled,
                                    IsLegacy = module.IsLegacy,
                                    Default = module.Default.Ticks,
                                    Position = module.Position,
                                    Showcasable = module.CanBeInShowcase
                                };
                            // Only this branch and the category branch below report Success, and
                            // only when ModuleShowcase has been filled.
                            moduleShowcaseResult.ErrorCode = ErrorCode.Success;
                        }
                        else
                        {
                            var category = repository.CategoryRepository.GetAssociatedCategory(module);
                            if (category != null)
                            {
                                moduleShowcaseResult.ModuleShowcase = new ModuleButton
                                    {
                                        Id = category.Id,
                                        Icon = category.IconHash,
                                        Action = ModuleActionType.StartCategory,
                                        Text = category.Name,
                                        IsDisabled = module.IsDisabled,
                                        IsLegacy = module.IsLegacy,
                                        Default = module.Default.Ticks,
                                        Position = module.Position,
                                        Showcasable = module.CanBeInShowcase
                                    };
                                moduleShowcaseResult.ErrorCode = ErrorCode.Success;
                            }
                            else
                            {
                                // A showcase module with neither a button nor a category is
                                // reported as NotFound, and ModuleShowcase stays unset.
                                moduleShowcaseResult.ErrorCode = ErrorCode.NotFound;
                            }
                        }
                    }
                    else
                    {
                        // NotFound here means the repository returned no showcase module.
                        moduleShowcaseResult.ErrorCode = ErrorCode.NotFound;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Fail to get showcase module", e);
            }
            return moduleShowcaseResult;
        }

        /// <summary>
        /// Marks a module as showcase by stamping its Default with the current UTC time. GetModules
        /// exposes that stamp as Ticks.
        /// </summary>
        public void SetModuleAsShowcase(SetModuleAsShowcaseRequest request, Action<SetModuleAsShowcaseResult> onResult)
        {
            var result = new SetModuleAsShowcaseResult();
            var userPaths = new UserPaths(request.AuthKey, request.Collection);
            result.ErrorCode = ErrorCode.WrongParameter;
            try
            {
                using (var repository = new Repository(userPaths))
                {
                    // SingleOrDefault gives null when no module has the id, and the next line then
                    // throws. It also throws when more than one module matches. Either way the
                    // catch leaves WrongParameter.
                    Module module = repository.Entities.Modules.Where(k => k.Id == request.ModuleId).SingleOrDefault();
                    module.Default = DateTime.UtcNow;
                    repository.SaveChanges();
                    result.ErrorCode = ErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Fail to set module as showcase", e);
            }
            // The callback runs after the try/catch, so it receives both success and failure
            // results. A null callback means the result is discarded.
            if (onResult != null)
                onResult(result);
        }

        /// <summary>
        /// Writes the request's ActivationStatus directly into IsDisabled, so true disables the
        /// module.
        /// </summary>
        public void SetModule(SetModuleRequest setModuleRequest, Action<SetModuleResult> onResult)
        {
            var result = new SetModuleResult();
            var userPaths = new UserPaths(setModuleRequest.AuthKey, setModuleRequest.Collection);
            result.ErrorCode = ErrorCode.WrongParameter;
            try
            {
                using (var repository = new Repository(userPaths))
                {
                    // An unknown ModuleId yields null and an exception on the next line, which is
                    // reported as WrongParameter.
                    Module module = repository.Entities.Modules.Where(k => k.Id == setModuleRequest.ModuleId).SingleOrDefault();
                    module.IsDisabled = setModuleRequest.ActivationStatus;
                    repository.SaveChanges();
                }
                // Unlike SetModuleAsShowcase, Success is set here after the repository has been
                // disposed.
                result.ErrorCode = ErrorCode.Success;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Fail to Update module status", e);
            }
            if (onResult != null)
                onResult(result);
        }

        /// <summary>
        /// Hands the requested positions to the module repository and persists them in one
        /// SaveChanges call.
        /// </summary>
        public void UpdateModulesPositions(ModulesPositionsRequest modulesPositionsRequest, Action<ModulesPositionsResult> onResult)
        {
            var result = new ModulesPositionsResult();
            var userPaths = new UserPaths(modulesPositionsRequest.AuthKey, modulesPositionsRequest.Collection);
            result.ErrorCode = ErrorCode.WrongParameter;
            try
            {
                using (var repository = new Repository(userPaths))
                {
                    repository.ModuleRepository.UpdatePositions(modulesPositionsRequest.Positions);
                    // Position changes reach storage only through this SaveChanges. An exception
                    // before it leaves stored positions unchanged.
                    repository.SaveChanges();
                }
                result.ErrorCode = ErrorCode.Success;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Fail to Update module positions", e);
            }
            if (onResult != null)
                onResult(result);
        }

        /// <summary>
        /// Has the module repository create or reset the module set, then saves. The result carries
        /// only an ErrorCode.
        /// </summary>
        public void ResetModules(ResetModulesRequest resetModulesRequest, Action<ResetModulesResult> onResult)
        {
            var result = new ResetModulesResult();
            var userPaths = new UserPaths(resetModulesRequest.AuthKey, resetModulesRequest.Collection);
            result.ErrorCode = ErrorCode.WrongParameter;
            try
            {
                using (var repository = new Repository(userPaths))
                {
                    repository.ModuleRepository.CreateOrResetModules();
                    // The changes made by CreateOrResetModules are stored only when this call
                    // completes.
                    repository.SaveChanges();
                }
                result.ErrorCode = ErrorCode.Success;
            }
            catch (Exception e)
            {
                LogHelper.GetLogger().Error("Fail to reset modules", e);
            }
            if (onResult != null)
                onResult(result);
        }
    }
}
