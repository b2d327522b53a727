/*
 * Runs several navigators as one, calling each in the order given to the constructor; if none were
 * passed, Navigate does nothing.
 */
using System.Collections.Generic;

namespace Solvelia.SSLVPN.Gui.Navigators
{
    internal class CompositeNavigator : INavigator
    {
        private readonly IEnumerable<INavigator> _navigators;

        public CompositeNavigator(params INavigator[] navigators)
        {
            _navigators = navigators;
        }

        public void Navigate()
        {
            foreach(var navigator in _navigators)
            {
                navigator.Navigate();
            }
        }
    }
}
