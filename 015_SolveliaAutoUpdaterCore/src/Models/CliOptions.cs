/*
 * Mutable flags for silent mode, upgrade and progress output, all false by default.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public class CliOptions
    {
        public bool SilentMode { get; set; }
        
        public bool Upgrade { get; set; }
        
        public bool ProgressOutput { get; set; }
    }
}
