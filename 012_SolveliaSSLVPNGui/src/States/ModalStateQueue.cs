/*
 * Shows queued modal view models one after another on a state object: a background thread takes
 * each view model, sets it as the state's current modal on the UI dispatcher and waits until it
 * reports CanExecuteNext before taking the next.
 */
using System.Collections.Concurrent;
using System.Windows.Threading;
using Solvelia.SSLVPN.Gui.Pages;

namespace Solvelia.SSLVPN.Gui.States
{
  internal class ModalStateQueue<TStateBase> where TStateBase : StateBase
  {
    /// <summary>
    /// At most five view models can wait here, and Add blocks once five are waiting.
    /// </summary>
    private readonly BlockingCollection<VmBase> _queue = new BlockingCollection<VmBase>(5);
    private readonly CancellationTokenSource _cts = new CancellationTokenSource();
    private readonly AutoResetEvent _waitHandle = new AutoResetEvent(initialState: false);
    private readonly Dispatcher _dispatcher;
    private readonly Thread _workerThread;
    private const int WAIT_TIME_MS = 200;
    private readonly TStateBase _state;

    public ModalStateQueue(Dispatcher dispatcher, TStateBase state)
    {
      _dispatcher = dispatcher;
      _state = state;
      _workerThread = new Thread(ProcessQueue)
      {
        IsBackground = true
      };
      _workerThread.Start();
    }
    public void Enqueue(VmBase vm)
    {
      try
      {
        _queue.Add(vm, _cts.Token);
      }
      catch (Exception)
      {
      }
    }

    private void ProcessQueue()
    {
      try
      {
        Consume();
      }
      catch (OperationCanceledException)
      {
        // normal shutdown
      }
      catch (Exception)
      {
        // worker failure – ignore
      }
    }

    private void Consume()
    {

      foreach (VmBase vm in _queue.GetConsumingEnumerable(_cts.Token))
      {
        // Invoke blocks the worker until the UI thread has set the modal; OnActivatedAsync is
        // started but not awaited.
        _dispatcher.Invoke(() =>
        {
          _state.CurrentModal = vm;
          vm.OnActivatedAsync();
        });

        while (!vm.CanExecuteNext && !_cts.Token.IsCancellationRequested)
        {
          _waitHandle.WaitOne(WAIT_TIME_MS);
        }
      }
    }

    public void Stop()
    {
      try
      {
        _cts.Cancel();
        _queue.CompleteAdding();
      }
      catch (Exception)
      {
      }
    }
  }
}
