/*
 * Base for pipe commands, whose CanExecute returns true unless a subclass overrides it.
 */
namespace Solvelia.SSLVPN.Worker.Commands
{
    internal abstract class BasePipeCommand
    {
        public virtual bool CanExecute()
        {
            return true;
        }
    }
}
