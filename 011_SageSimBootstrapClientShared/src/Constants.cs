/*
 * Groups compile-time string constants naming a download folder, two keys, an executable and an
 * error file.
 */
namespace Sage.Sim.BootstrapClient.Shared;
public class Constants
{
    public const string DownloadFolderName = "STOSim";
    public const string SharedDirValue = "ServerSharedkey";
    public const string TimberlineGeneralKey = "Timberline\\General";
    public const string UpdateName = "20Sim.exe";
    public const string ErrorFileName = "InstallError_SageInstallManager";
}
