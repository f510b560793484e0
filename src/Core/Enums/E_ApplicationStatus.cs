/*
 * Lists the seventeen states and errors the launcher can be in, as enum values numbered from zero
 * in declaration order.
 */
namespace launcher.Core.Enums
{
    enum E_ApplicationStatus
    {
        eGameReadyToPlay,
        eGameDownloading,
        eGameFilesChecking,
        eGameHashChecking,
        eGameHashError,
        eNeedUpdateGame,
        eNeedGameBypass,
        eGameBypassDownloading,
        eGameUpdateDownloading,
        eGameUnzipping,
        eByPassUnzipping,
        eGameNickname,
        eEmptyServerID,
        eGamePathError,
        eGameNotFoundError,
        eGameBypassFilesError,
        eAppError
    }
}
