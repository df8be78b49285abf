/*
 * Edits the list in Variable.Value through four inputs: Add appends, Remove deletes the first
 * equal item, RemoveAt deletes by position and Clear empties it. Every handler runs its edit
 * through DoAction, which creates the list if it is missing and fires Complete afterwards.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System;
    using System.Collections.Generic;

    [ElementDefinition(Name = "ListItems", Path = "Utils/Dynamic/List", Tooltip = "Add, remove or clear List<object> items", Color = "#FFEB04FF")]
    public class ListItems : ListOperationAbstract
    {
        public INPUT_POINT<object> Add = new INPUT_POINT<object>();
        public INPUT_POINT<object> Remove = new INPUT_POINT<object>();
        public INPUT_POINT<int> RemoveAt = new INPUT_POINT<int>();
        public INPUT_POINT Clear = new INPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            this.Add.Handler = AddHandler;
            this.Remove.Handler = RemoveHandler;
            this.RemoveAt.Handler = RemoveAtHandler;
            this.Clear.Handler = ClearHandler;
        }

        void Start()
        {
            ValidateList();
        }

        void AddHandler(object value)
        {
            DoAction(() =>
            {
              // Duplicates are allowed; adding the same value twice stores it twice.
              this.Variable.Value.Add(value);  
            });
        }

        void RemoveHandler(object value)
        {
            DoAction(() =>
            {
                if(this.Variable.Value.Contains(value))
                {
                    this.Variable.Value.Remove(value);
                }
            });
        }

        void RemoveAtHandler(int index)
        {
            DoAction(() =>
            {
                // Items after the removed one shift down by one: removing index 1 from [a, b, c]
                // leaves [a, c].
                this.Variable.Value.RemoveAt(index);
            });
        }

        void ClearHandler()
        {
            DoAction(() =>
            {
                this.Variable.Value.Clear();
            });
        }

        /// <summary>
        /// Shared wrapper that fixes the order: ensure the list exists, apply the edit, then signal
        /// Complete, so Complete never fires before the change is made.
        /// </summary>
        void DoAction(System.Action action)
        {
            this.ValidateList();

            action.Invoke();

            this.Complete.Execute();
        }

        void ValidateList()
        {
            if (this.Variable.Value == null)
            {
                this.Variable.Value = new List<object>();
            }
        }
    }
}
