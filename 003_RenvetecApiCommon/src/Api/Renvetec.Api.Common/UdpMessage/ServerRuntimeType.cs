namespace Renvetec.Api.Common.UdpMessage
{
    public enum ServerRuntimeType
    {
        Cloud,
        MicrosoftWindows,
        MacOs,
        Synology,
        Asustor,
        Linux,
        RenvetecNAS
    }
}
