/*
 * Module subsets a request can ask for: showcase-capable, disabled or enabled modules.
 */
namespace Renvetec.Api.Common.Requests
{
	public enum ModuleRequestSubSet
	{
		ModuleMustBeAbleToBeInShowcase,
		DisabledModules,
		EnabledModules
	}
}
