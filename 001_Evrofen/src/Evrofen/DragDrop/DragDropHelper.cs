/*
 * Keeps a registry of drop targets and resolves a drop by testing the dragged object's world
 * position against each registered target in registration order. The first target whose area
 * contains that point either accepts the object by id or rejects it, and the result is returned to
 * the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evrofen.DragDrop
{
    public class DragDropHelper : MonoBehaviourSingleton<DragDropHelper>
    {
        /// <summary>
        /// Insertion order decides which target wins when drop areas overlap; RegisterDropTarget
        /// ignores duplicates, so each target is tested at most once.
        /// </summary>
        IList<IDropTarget> _dropTargets = new List<IDropTarget>();

        public void RegisterDropTarget(IDropTarget dropTarget)
        {
            if (!_dropTargets.Contains(dropTarget))
            {
                _dropTargets.Add(dropTarget);
            }
        }

        public void UnregisterDropTarget(IDropTarget dropTarget)
        {
            if (_dropTargets.Contains(dropTarget))
            {
                _dropTargets.Remove(dropTarget);
            }
        }

        public bool DropDraggedObject(string id, GameObject draggedObject)
        {
            foreach (var dropTarget in _dropTargets)
            {
                if (dropTarget.DropAreaContainsPoint(draggedObject.transform.position))
                {
                    // Only the first containing target is consulted: if it refuses the id, false
                    // is returned without trying other overlapping targets.
                    if (dropTarget.CollectThisObject(id))
                    {
                        dropTarget.DropSuccessful(id, draggedObject);
                        return true;
                    }
                    else
                    {
                        dropTarget.DropFailed();
                        return false;
                    }
                }
            }
            return false;
        }
    }

}
