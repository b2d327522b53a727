using Solvelia.SSLVPN.Core.Utilities;
using Solvelia.SSLVPN.Core.Validation;

namespace Solvelia.SSLVPN.Core.Tests;

public class ConfigReaderAndValidatorTests
{
    [Fact]
    public void UniqueNameTakesTheFirstFreeNumber()
    {
        HashSet<string> existing = new(["office", "office (1)"], StringComparer.OrdinalIgnoreCase);

        Assert.Equal("Office (2)", ConfigReader.GetUniqueConnectionName("Office", existing));
        Assert.Equal("home", ConfigReader.GetUniqueConnectionName("home", existing));
    }

    [Fact]
    public void ListsOnlyTheConfigFilesOfAFolder()
    {
        var dir = Directory.CreateTempSubdirectory("configs-");
        try
        {
            foreach (var name in new[] { "b.ovpn", "a.conf", "ca.crt", "notes.txt", "C.OVPN" })
            {
                File.WriteAllText(Path.Combine(dir.FullName, name), string.Empty);
            }
            List<string> configs = [];

            ConfigReader.GetConfigFilesFromDirectory(dir.FullName, ref configs);

            Assert.Equal(["C.OVPN", "a.conf", "b.ovpn"], configs.Select(Path.GetFileName));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Theory]
    [InlineData("office vpn", true)]
    [InlineData("a:b", false)]
    [InlineData("con", false)]
    [InlineData("name.", false)]
    public void ConnectionNameMustSuitAWindowsFolder(string name, bool valid)
    {
        Assert.Equal(valid, new Validator(null!).Validate("checkWindowsConvention", name));
    }
}
