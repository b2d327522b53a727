/*
 * Immutable pair of checksum text and algorithm name, filled by the listing parser.
 */
namespace Solvelia.AutoUpdater.Core.Models
{
    public class Checksum
    {
        public string Value { get; }
        public string Algorithm { get; }

        public Checksum(string value, string algorithm)
        {
            Value = value;
            Algorithm = algorithm;
        }
    }
}
