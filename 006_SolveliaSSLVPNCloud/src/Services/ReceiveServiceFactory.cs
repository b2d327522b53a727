namespace Solvelia.SSLVPN.Cloud.Services
{
    public abstract class ReceiveServiceFactory
    {
        /// <summary>
        /// Callers see only the interface, so ReceiveService stays internal.
        /// </summary>
        public static IReceiveService CreateReceiveService()
        {
            return new ReceiveService();
        }
    }
}
