/*
 * Three choices for launching a Blu-ray menu: Always (0), Ask or Never.
 */
namespace Renvetec.Api.Common
{
    public enum BluRayLaunchMenuBehaviourEnum
    {
        Always,
        Ask,
        Never
    }
}
