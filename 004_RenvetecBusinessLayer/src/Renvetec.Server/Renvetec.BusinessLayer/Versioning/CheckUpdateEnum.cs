namespace Renvetec.BusinessLayer.Versioning
{
    public enum CheckUpdateEnum
    {
        UpgradeStarted,
        CanUpgrade,
        UACRequired,
        IsAlreadyUpToDate,
        Failed,
        None
    }
}
