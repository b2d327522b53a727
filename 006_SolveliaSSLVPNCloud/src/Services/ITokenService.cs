/*
 * Asynchronously gets token data as TDto for a token. The caller supplies functions that derive
 * the request URL and the HTTP content from that token.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Cloud.Services;

public interface ITokenService : IDisposable
{
    Task<TDto> GetTokenDataAsync<TDto, TToken>(TToken token,
                                               Func<TToken, string> tokenUrl,
                                               Func<TToken, HttpContent> postContent);
}
