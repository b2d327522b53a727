using Newtonsoft.Json;

namespace Solvelia.SSLVPN.Cloud.Services;

/// <summary>
/// Reads a websocket message into a DTO with Newtonsoft.Json; text "null" gives null.
/// </summary>
internal class ReceiveService : IReceiveService
{
    public Task<TDto> GetDtoObject<TDto>(string data)
    {
        return Task.FromResult(JsonConvert.DeserializeObject<TDto>(data)!);
    }
}
