/*
 * Serializes database writes: callers enqueue delegates, and one background thread runs them in
 * order against a single context created on that thread. A delegate that throws is ignored. An
 * exception outside the loop, including cancellation, ends the thread silently. Dispose cancels
 * the loop and waits for the thread to exit.
 */
using System.Collections.Concurrent;
using Solvelia.SSLVPN.Logging.DbContexts;

namespace Solvelia.SSLVPN.Logging.Services;

public class WriteQueueService : IWriteQueueService, IDisposable
{
    private readonly ILoggingDbContextFactory _dbContextFactory;
    private readonly BlockingCollection<Func<ILoggingDbContext, Task>> _writeQueue = new();
    private readonly Thread _workerThread;
    private readonly CancellationTokenSource _cts = new();

    public WriteQueueService(ILoggingDbContextFactory dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
        _workerThread = new Thread(ProcessQueue) { IsBackground = true };
        _workerThread.Start();
    }

    private void ProcessQueue()
    {
        try
        {
            // This one context is shared by every queued write and is disposed only when the loop
            // ends.
            using var context = _dbContextFactory.CreateDbContext();
            foreach (var writeAction in _writeQueue.GetConsumingEnumerable(_cts.Token))
            {
                // The returned Task is awaited, so the next write starts only after this one's
                // save finishes; a failing write is skipped and later writes still run.
                try
                {
                    writeAction(context).GetAwaiter().GetResult();
                }
                catch (Exception)
                {
                }
                // Failed writes are counted as well.
                _operationCount++;

                // Trial for performance
                if (_operationCount % 50 == 0)
                {
                    // Runs after the 50th, 100th and every further multiple of 50 operations, so
                    // the shared context does not keep tracking every saved entity.
                    context.ClearChangeTracker();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void EnqueueWrite(Func<ILoggingDbContext, Task> writeAction)
    {
        // Returns as soon as the delegate is queued; the caller never learns whether the write
        // later succeeds.
        _writeQueue.Add(writeAction);
    }

    public void Dispose()
    {
        // Cancellation makes GetConsumingEnumerable throw inside the worker, so delegates still
        // queued may never run.
        _cts.Cancel();
        _workerThread.Join();
        _writeQueue.Dispose();
    }

    /// <summary>
    /// Only the worker thread reads or writes this counter.
    /// </summary>
    private int _operationCount = 0;
   
}
