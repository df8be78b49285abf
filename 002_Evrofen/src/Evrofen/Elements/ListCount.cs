/*
 * Each pulse on GetCount sends the current item count of the list in Variable.Value on Result; the
 * count is read at that moment, so it reflects every earlier add or remove.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System;

    [ElementDefinition(Name = "ListCount", Path = "Utils/Dynamic/List", Tooltip = "Get count of List<object> items", Color = "#FFEB04FF")]
    public class ListCount : ListOperationAbstract
    {
        public INPUT_POINT GetCount = new INPUT_POINT();
        public OUTPUT_POINT<int> Result = new OUTPUT_POINT<int>();

        public override void Constructor()
        {
            this.GetCount.Handler = GetCountHandler;
        }

        void GetCountHandler()
        {
            this.Result.Execute(this.Variable.Value.Count);
        }
    }
}
