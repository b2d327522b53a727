/*
 * Kinds of files the updater distinguishes, with None as an extra value beside the four formats.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public enum FileType
    {
        Exe,
        Zip,
        Txt,
        Json,
        None
    }
}
