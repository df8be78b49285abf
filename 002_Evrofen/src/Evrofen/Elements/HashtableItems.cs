/*
 * Edits the Hashtable in Variable.Value through three inputs: Add inserts a HashtablePair, Remove
 * deletes by key and Clear empties it. Each handler ends with a pulse on Complete once its edit is
 * done. A missing table is created on Start and again before each Add.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System.Collections;

    [ElementDefinition(Name = "HashtableItems", Path = "Utils/Dynamic/Hashtable", Tooltip = "Add, remove or clear Hashtable items", Color = "#FFEB04FF")]
    public class HashtableItems : HashtableOperationAbstract
    {
        public INPUT_POINT<HashtablePair> Add = new INPUT_POINT<HashtablePair>();
        public INPUT_POINT<object> Remove = new INPUT_POINT<object>();
        public INPUT_POINT Clear = new INPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            this.Add.Handler = AddHandler;
            this.Remove.Handler = RemoveHandler;
            this.Clear.Handler = ClearHandler;
        }

        void Start()
        {
            ValidateHashtable();
        }

        void AddHandler(HashtablePair pair)
        {
            this.ValidateHashtable();
            
            // Hashtable.Add throws on a key already present, in which case Complete is not sent;
            // HashtableSetGet overwrites instead.
            this.Variable.Value.Add(pair.Key, pair.Value);

            this.Complete.Execute();
        }

        void RemoveHandler(object key)
        {
            // A missing key is a no-op, yet Complete still fires so the chain continues.
            if (this.Variable.Value.ContainsKey(key))
            {
                this.Variable.Value.Remove(key);
            }

            this.Complete.Execute();
        }

        void ClearHandler()
        {
            this.Variable.Value.Clear();

            this.Complete.Execute();
        }

        void ValidateHashtable()
        {
            if (this.Variable.Value == null)
            {
                this.Variable.Value = new Hashtable();
            }
        }
    }
}
