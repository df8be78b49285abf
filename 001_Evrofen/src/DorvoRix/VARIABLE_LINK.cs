/*
 * Proxy to a Variable<T> that can take event handlers before the variable is bound. Before
 * binding, each Add method keeps only the latest handler of its kind, and each Remove method does
 * nothing. Binding through the private _variableProperty setter attaches those pending handlers.
 * After binding, handlers go straight onto the variable's events.
 */
namespace DorvoRix
{
    public class VARIABLE_LINK<T>
    {
        private Variable<T>  _variable;
        private bool         _variableWasSet = false;

        private Variable<T>.Set      _automaticSetHandler;
        private Variable<T>.Changed  _automaticChangedHandler;

        /// <summary>
        /// Reads and writes pass straight to the bound variable, so both throw
        /// NullReferenceException before binding.
        /// </summary>
        public T Value
        {
            get
            {
                return _variable.Value;
            }
            set
            {
                _variable.Value = value;
            }
        }

        private Variable<T> _variableProperty
        {
            get
            {
                return _variable;
            }
            set
            {
                _variable = value;
                _variableWasSet = true;

                InitializeEventHandlers();
            }
        }

        public bool VariableWasSet
        {
            get
            {
                return _variableWasSet;
            }
        }

        public void AddSetEventHandler(Variable<T>.Set handler)
        {
            if (_variableWasSet)
            {
                _variable.OnSet += handler;
            }
            else
            {
                _automaticSetHandler = handler;
            }
        }

        public void RemoveSetEventHandler(Variable<T>.Set handler)
        {
            if (_variableWasSet)
            {
                _variable.OnSet -= handler;
            }
        }

        public void AddChangedEventHandler(Variable<T>.Changed handler)
        {
            if (_variableWasSet)
            {
                _variable.OnChanged += handler;
            }
            else
            {
                _automaticChangedHandler = handler;
            }
        }

        public void RemoveChangedEventHandler(Variable<T>.Changed handler)
        {
            if (_variableWasSet)
            {
                _variable.OnChanged -= handler;
            }
        }

        /// <summary>
        /// Pending handlers are kept after being attached, so assigning another variable attaches
        /// them again to that one. Handlers added after binding stay only on the earlier variable.
        /// </summary>
        private void InitializeEventHandlers()
        {
            if (_automaticSetHandler != null)
            {
                _variable.OnSet += _automaticSetHandler;
            }
            if (_automaticChangedHandler != null)
            {
                _variable.OnChanged += _automaticChangedHandler;
            }
        }
    }
}
