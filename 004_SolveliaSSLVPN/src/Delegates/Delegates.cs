using System.Threading.Tasks;

namespace Solvelia.SSLVPN.Delegates
{
    /// <summary>
    /// Asynchronous action without parameters.
    /// </summary>
    public delegate Task AsyncAction();

    /// <summary>
    /// Asynchronous action with a single parameter.
    /// </summary>
    public delegate Task AsyncAction<TEventArgs>(TEventArgs e);

    /// <summary>
    /// Event handler for an asynchronous event.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
}
