namespace Solvelia.SSLVPN.Cloud.Services
{
    public abstract class JobServiceFactory
    {
        /// <summary>
        /// Callers see only the interface, so JobService stays internal.
        /// </summary>
        public static IJobService CreateJobService()
        {
            return new JobService(new System.Net.Http.HttpClient());
        }
    }
}
