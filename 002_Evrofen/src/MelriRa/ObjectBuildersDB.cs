/*
 * Singleton element that flattens builder sets into one queue. Sets are ordered by ascending
 * Priority, and each set keeps its array order. Builders are handed out by dequeuing, so each is
 * returned at most once and the queue is never refilled.
 */
namespace MelriRa
{
    using System.Collections.Generic;
    using Evrofen;
    using Evrofen.Elements;
    using UnityEngine;

    [ElementDefinition(Name = "Object Builders DB", Path = "_MelriRa/Build with Leo", Tooltip = "object builders data base")]
    public class ObjectBuildersDB : SingletonElement<ObjectBuildersDB>
    {
        public List<ObjectBuilderSet> ObjectBuilderSets;     
        private Queue<ObjectBuilder> _objectBuilders = new Queue<ObjectBuilder>();

        public override void Constructor()
        {
            // Ascending sort: priority 1 comes before 5. List.Sort is unstable, so sets with equal
            // priority may land in any order.
            ObjectBuilderSets.Sort((ObjectBuilderSet firstSet, ObjectBuilderSet secondSet)=> 
            {   int first = firstSet.Priority;
                int second = secondSet.Priority;
                return first.CompareTo(second);
            });

            foreach(ObjectBuilderSet objectBuilderSet in ObjectBuilderSets)
            {
                for(int i = 0; i < objectBuilderSet.ObjectBuilders.Length; i++)
                {
                    ObjectBuilder objectBuilder = objectBuilderSet.ObjectBuilders[i];
                    _objectBuilders.Enqueue(objectBuilder);
                }
            }

            // The base constructor runs only after the queue has been filled.
            base.Constructor();
        }

        public ObjectBuilder GetNextObjectBuilder()
        {
            // Dequeue throws InvalidOperationException once the queue is empty.
            return this._objectBuilders.Dequeue();
        }

        /// <summary>
        /// Skips forward past the builder with the given id and returns the one after it. With A,
        /// B, C queued and id "B", it discards A and B and returns C. If the id is missing or is
        /// the last entry, a Dequeue on the empty queue throws.
        /// </summary>
        public ObjectBuilder GetNextObjectBuilder(string lastObjectBuilderId)
        {
            ObjectBuilder builder = this._objectBuilders.Dequeue();
            // Ordinal comparison, so ids must match exactly, including case.
            while(string.Compare(builder.Id, lastObjectBuilderId, System.StringComparison.Ordinal) != 0)
            {
                builder = this._objectBuilders.Dequeue();
            }
            return this._objectBuilders.Dequeue();
        }
    }
}
