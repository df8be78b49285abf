/*
 * Output points fan a call out to every action in their private list, in list order, with the same
 * argument. The generic form's Parsing helpers wrap a parameterless or object-taking action as an
 * Action<T>.
 */
using System;
using System.Collections.Generic;

namespace DorvoRix
{
    public class OUTPUT_POINT<T>
    {
        private List<Action<T>> _linkedInputPoints = new List<Action<T>>();

        private Action<T> ParsingActionEmpty(Action action)
        {
            return new Action<T>(value => action());
        }

        private Action<T> ParsingActionObject(Action<object> action)
        {
            return new Action<T>(value => action(value));
        }

        public void Execute(T param)
        {
            // An exception thrown by one action stops the actions after it.
            foreach (Action<T> action in _linkedInputPoints)
            {
                action(param);
            }
        }
    }

    public class OUTPUT_POINT
    {
        private List<Action> _linkedInputPoints = new List<Action>();

        public void Execute()
        {
            foreach (Action action in _linkedInputPoints)
            {
                action();
            }
        }
    }
}
