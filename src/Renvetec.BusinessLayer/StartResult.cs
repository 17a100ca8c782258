/*
 * Start-up outcome codes: Success, or a member naming the start-up step that failed.
 */
namespace Renvetec.BusinessLayer
{
    public enum StartResult
    {
        /// <summary>
        /// Success is the first member, so it is value zero, which default(StartResult) also gives.
        /// </summary>
        Success,
        LogHelperFailed,
        NinjectFailed,
        MountData,
        RegisterLicense,
        StartServiceFailed,
        CleanStreamFolder,
        LoadTranslationsFailed,
        StartWatcher,
        UdpBroadcastFail,
        InitMigrationManager,
        ApiKeysFailed,
        DeclareServerMonitoring,
        SetNativeLibraryPath,
        CleanLocalDatabasesTask,
        LogServerFailed,
        GetTeamViewerIdFailed,
        RetrieveServerParameters,
        SMB1Verification
    }
}
