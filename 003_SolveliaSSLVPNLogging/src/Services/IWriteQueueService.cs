/*
 * Queues write actions, and each action receives a logging context when it runs.
 */
using Solvelia.SSLVPN.Logging.DbContexts;
using System;
using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Logging.Services;

public interface IWriteQueueService : IDisposable
{
    void EnqueueWrite(Func<ILoggingDbContext, Task> writeAction);
}
