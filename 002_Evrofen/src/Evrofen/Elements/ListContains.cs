/*
 * Sends true or false on Result for each value on Contains, depending on whether the list in
 * Variable.Value holds an item equal to it under List.Contains, which uses Equals.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System;

    [ElementDefinition(Name = "ListContains", Path = "Utils/Dynamic/List", Tooltip = "Check List<object> for a value containment", Color = "#FFEB04FF")]
    public class ListContains : ListOperationAbstract
    {
        public INPUT_POINT<object> Contains = new INPUT_POINT<object>();
        public OUTPUT_POINT<bool> Result = new OUTPUT_POINT<bool>();

        public override void Constructor()
        {
            this.Contains.Handler = ContainsHandler;
        }

        void ContainsHandler(object value)
        {
            this.Result.Execute(this.Variable.Value.Contains(value));
        }
    }
}
