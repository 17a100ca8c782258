/*
 * Outcomes of an update check or upgrade, from up to date or upgradable to failure, user
 * cancellation or required UAC elevation.
 */
namespace Renvetec.BusinessLayer.Versioning
{
    public enum CheckUpdateEnum
    {
        UpgradeStarted,
        CanUpgrade,
        UACRequired,
        IsAlreadyUpToDate,
        Failed,
        UserCancel,
        CantGetFileFromAllLocation,
        UpDownLoaded,
        None
    }
}
