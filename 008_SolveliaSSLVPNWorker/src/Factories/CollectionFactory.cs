/*
 * Each call returns a new list of fixed strings, so one caller's changes never reach another.
 */
namespace Solvelia.SSLVPN.Worker.Factories;

internal static class CollectionFactory
{
    public static List<string> CreateVMAddresses()
        => ["00:50:56", "00:15:5D", "08:00:27", "00:1C:42", "00:1A:4A"];
    
    public static List<string> CreateVMModel() 
        => ["VirtualBox", "Virtual Machine", "Virtual"];
}
