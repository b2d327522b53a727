namespace Solvelia.SSLVPN.Cloud.Services
{
    public abstract class TokenServiceFactory
    {
        /// <summary>
        /// Callers see only the interface, so TokenService stays internal.
        /// </summary>
        public static ITokenService CreateTokenService()
        {
            return new TokenService(new System.Net.Http.HttpClient());
        }
    }
}
