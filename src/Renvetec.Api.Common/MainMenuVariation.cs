/*
 * The two main menu layouts: Legacy (0) or ScrollModules (1).
 */
namespace Renvetec.Api.Common
{
    public enum MainMenuVariation
    {
	    Legacy,
	    ScrollModules
    }
}
