/*
 * Holds the download address and the local file name for the Windows desktop runtime and for the
 * Visual C++ redistributable installers, with one pair for each processor architecture, x64 and
 * ARM64.
 */
namespace Solvelia.SSLVPN.Prereq.Common
{
    public static class ConstantStrings
    {        
        public const string DOTNET_DOWNLOAD_URL_X64 = "https://builds.dotnet.microsoft.com/dotnet/WindowsDesktop/8.0.16/windowsdesktop-runtime-8.0.16-win-x64.exe";
        public const string DOTNET_FILE_NAME_X64 = "windowsdesktop-runtime-8.0.16-win-x64.exe";
        /// <summary>
        /// The redistributable address is a short link, so the saved file name is kept as a
        /// separate constant rather than taken from the URL.
        /// </summary>
        public const string VCREDIST_DOWNLOAD_URL_X64 = "https://aka.ms/vs/17/release/vc_redist.x64.exe";
        public const string VCREDIST_FILE_NAME_X64 = "VC_redist.x64.exe";

        public const string DOTNET_DOWNLOAD_URL_ARM64 = "https://builds.dotnet.microsoft.com/dotnet/WindowsDesktop/8.0.16/windowsdesktop-runtime-8.0.16-win-arm64.exe";
        public const string DOTNET_FILE_NAME_ARM64 = "windowsdesktop-runtime-8.0.16-win-arm64.exe";
        public const string VCREDIST_DOWNLOAD_URL_ARM64 = "https://aka.ms/vs/17/release/vc_redist.arm64.exe";
        public const string VCREDIST_FILE_NAME_ARM64 = "VC_redist.arm64.exe";
    }
}
