/*
 * Each time Do fires, emits on Index, one at a time, the indices returned by
 * Randomizer.RandomIndices for the current length. SetLength changes that length for the next Do
 * only, since DoHandler restores DefaultLengthValue after emitting.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "RandomIndices", Path = "Math/Random", Tooltip = "Return an array of randomly rearranged array indexes of a given size in a loop", Color = "#FFEB04FF")]
    public class RandomIndices : Element
    {
        [ViewInDiagram]
        public int DefaultLengthValue;
        public INPUT_POINT<int> SetLength = new INPUT_POINT<int>();
        public INPUT_POINT Do = new INPUT_POINT();
        public OUTPUT_POINT<int> Index = new OUTPUT_POINT<int>();

        int _length;
        public override void Constructor()
        {
            _length = DefaultLengthValue;
            SetLength.Handler = SetLengthHandler;
            Do.Handler = DoHandler;
        }

        void SetLengthHandler(int value)
        {
            _length = value;
        }

        void DoHandler()
        {
            int[] indices = Randomizer.RandomIndices(_length);
            for (int i = 0; i < indices.Length; i++)
            {
                Index.Execute(indices[i]);
            }
            // Because of this reset, a length of 5 set before one Do falls back to the default for
            // the following Do.
            _length = DefaultLengthValue;
        }
    }
}
