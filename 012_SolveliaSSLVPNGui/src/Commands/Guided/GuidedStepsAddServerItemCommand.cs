/*
 * Validates the server entry held in the guided-steps state and adds it to the collection type
 * chosen at construction. ExecuteAsync picks a validator by collection type. Allowed IPs need an
 * IP with CIDR, DNS servers use a three-state check, and remote and endpoint servers need a valid
 * host name. Any other type does nothing. Each validator either calls AddServerAsync or throws a
 * GuidedStepException with a matching error code.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Solvelia.SSLVPN.Enumerations;
using Solvelia.SSLVPN.Gui.Enumerations;
using Solvelia.SSLVPN.Gui.Exceptions;
using Solvelia.SSLVPN.Gui.Extensions;
using Solvelia.SSLVPN.Gui.States;
using Solvelia.SSLVPN.Models;

namespace Solvelia.SSLVPN.Gui.Commands.Guided;

internal class GuidedStepsAddServerItemCommand : BaseCommandAsync
{
    private readonly GuidedStepsControlState _guidedStepsControlState;
    private readonly ServerCollectionTypes _serverCollectionTypes;
    private readonly ILogger _logger;

    public GuidedStepsAddServerItemCommand(
        ILoggerFactory logger,
        GuidedStepsControlState guidedStepsControlState,
        ServerCollectionTypes serverCollectionTypes,
        Action<Exception> exception)
        : base(exception)
    {
        _guidedStepsControlState = guidedStepsControlState;
        _serverCollectionTypes = serverCollectionTypes;
        _logger = logger.CreateLogger<GuidedStepsAddServerItemCommand>();
    }

    protected override async Task ExecuteAsync(object? parameter)
    {
        switch (_serverCollectionTypes)
        {
            case ServerCollectionTypes.AllowedIps: await ValidateAIPs(); break;
            case ServerCollectionTypes.DnsServers: await ValidateDNS(); break;
            case ServerCollectionTypes.RemoteServers:
            case ServerCollectionTypes.EndpointServers: await ValidateHostname(); break;
        }
    }

    private async Task ValidateHostname()
    {
        if (_guidedStepsControlState.ServerToAdd.Name.IsValidHostName())
        {
            await AddServerAsync();
            return;
        }

        throw new GuidedStepException(ErrorCode.GUIDED_INVALID_REMOTE_HOST_NAME);
    }

    private async Task ValidateDNS()
    {
        // A null result counts as invalid, and nothing is added. A false result still adds the
        // entry but then throws the warning code, so the caller gets an exception even though the
        // server was stored.
        bool? valid = _guidedStepsControlState.ServerToAdd.Name.IsValidDNS();

        if (!valid.HasValue)
        {
            _logger.LogError("Invalid DNS entry '{name}'", _guidedStepsControlState.ServerToAdd.Name);
            throw new GuidedStepException(ErrorCode.GUIDED_INVALID_DNS_ENTRY);
        }

        await AddServerAsync();

        if (valid == false)
        {
            _logger.LogWarning("DNS entry '{name}' is not a valid IP or the hostname could not be resolved", _guidedStepsControlState.ServerToAdd.Name);
            throw new GuidedStepException(ErrorCode.GUIDED_WARNING_DNS_ENTRY);
        }
    }

    private async Task ValidateAIPs()
    {
        if (_guidedStepsControlState.ServerToAdd.Name.IsValidIPwithCIDR())
        {
            await AddServerAsync();
            return;
        }

        throw new GuidedStepException(ErrorCode.GUIDED_INVALID_AIP_ENTRY);
    }

    private async Task AddServerAsync()
    {
        // The typed name is used as both Name and IP. Protocol and port are copied from the entry
        // being edited.
        var server = new RemoteServer()
        {
            Protocol = _guidedStepsControlState.ServerToAdd.Protocol,
            Name = _guidedStepsControlState.ServerToAdd.Name,
            IP = _guidedStepsControlState.ServerToAdd.Name,
            Port = _guidedStepsControlState.ServerToAdd.Port,
        };

        // The collection type from construction is passed along so the state knows which list
        // receives the server.
        await _guidedStepsControlState.AddServerAsync(server, _serverCollectionTypes);
    }
}
