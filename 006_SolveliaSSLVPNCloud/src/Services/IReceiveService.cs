/*
 * Turns a string payload, asynchronously, into an object of the requested DTO type.
 */
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Cloud.Services;

public interface IReceiveService
{
    Task<TDto> GetDtoObject<TDto>(string data);
}
