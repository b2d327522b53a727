/*
 * Passes pipe commands from a bounded queue to the WPF dispatcher. Callers enqueue from any
 * thread, and a background thread started by the constructor takes each job, gets its command from
 * the mapper and schedules Execute at ContextIdle priority.
 */
using Solvelia.SSLVPN.Commands;
using Solvelia.SSLVPN.Core.Commands;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Threading;

namespace Solvelia.SSLVPN.Core.Local
{
    internal class JobQueue
    {
        private readonly Dispatcher _dispatcher;
        private readonly ICommandMapper _commandMapper;
        /// <summary>
        /// With a capacity of 100, Add blocks the enqueuing thread while 100 jobs are waiting.
        /// </summary>
        private readonly BlockingCollection<PipeCommand> _jobs = new BlockingCollection<PipeCommand>(100);

        public JobQueue(ICommandMapper commandMapper, Dispatcher dispatcher)
        {
            _commandMapper = commandMapper;
            _dispatcher = dispatcher;

            var thread = new Thread(new ThreadStart(OnStart))
            {
                IsBackground = true
            };

            thread.Start();
        }

        public void Enqueue(PipeCommand job)
        {
            try
            {
                _jobs.Add(job);
            }
            catch (Exception)
            {
            }
        }

        private void OnStart()
        {
            foreach (var job in _jobs.GetConsumingEnumerable())
            {
                try
                {
                    var command = _commandMapper.CreatePipeCommand(job.Command);

                    if (command == null)
                    {
                        continue;
                    }

                    // InvokeAsync does not wait for Execute, so the worker moves straight to the
                    // next job. Exceptions inside the async handler are not caught by this try.
                    _dispatcher.InvokeAsync(async () => await command.Execute(job), DispatcherPriority.ContextIdle);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
