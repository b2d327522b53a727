/*
 * Holds an imported configuration: its import kind, the remote server list, and certificate and
 * key text, all marked required.
 */
using System.ComponentModel.DataAnnotations;
using Solvelia.SSLVPN.Enumerations;

namespace Solvelia.SSLVPN.Models;

public class BaseConfig
{
    [Required] public ImportTypeEnum ImportType { get; set; } 

    [Required] public List<RemoteServer> RemoteServers { get; set; } = [];

    [Required] public string Cert { get; set; } = string.Empty;

    [Required] public string Key { get; set; } = string.Empty;
}
