using System.Collections.Generic;
using DorvoRix;

namespace Evrofen.Elements
{
    /// <summary>
    /// One output per case, named by GetValueString; a value fires the output of the first equal
    /// case, or Default when no case matches.
    /// </summary>
    public abstract class SwitchAbstract<T> : Element, IOutputPointParse
    {
        public INPUT_POINT<T> Value = new INPUT_POINT<T>();

        public OUTPUT_POINT Default = new OUTPUT_POINT();

        [ViewInDiagram] public List<T> Cases = new List<T>();

        private readonly Dictionary<string, object> _outputPoints = new Dictionary<string, object>();

        public override void Constructor()
        {
            Value.Handler = ValueHandler;

            _outputPoints.Clear();
            _outputPoints.Add("Default", Default);

            foreach (var value in Cases)
            {
                var name = GetValueString(value);

                // Cases with the same label share the first one's output.
                if (!_outputPoints.ContainsKey(name))
                {
                    _outputPoints.Add(name, new OUTPUT_POINT());
                }
            }
        }

        private void ValueHandler(T value)
        {
            for (var i = 0; i < Cases.Count; i++)
            {
                if (CompareEqual(value, Cases[i]))
                {
                    ((OUTPUT_POINT)_outputPoints[GetValueString(Cases[i])]).Execute();
                    return;
                }
            }

            Default.Execute();
        }

        protected virtual bool CompareEqual(T first, T second)
        {
            return Equals(first, second);
        }

        protected virtual string GetValueString(T value)
        {
            return value == null ? "Empty" : value.ToString();
        }

        public Dictionary<string, object> GetOutputPoints()
        {
            return _outputPoints;
        }
    }
}
