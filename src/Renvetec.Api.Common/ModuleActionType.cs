/*
 * Actions a module can trigger, from StartMenu (0) to StartTrinnovMenu (4), in declared order.
 */
namespace Renvetec.Api.Common
{
    public enum ModuleActionType
    {
        StartMenu,
        StartCategory,
        LaunchExplorerApp,
        LaunchMusicApp,
        StartTrinnovMenu,
    }
}
