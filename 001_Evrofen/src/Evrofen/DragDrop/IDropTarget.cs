/*
 * Drop area contract: a point hit-test, acceptance of an id, then success or failure callbacks.
 */
using UnityEngine;

namespace Evrofen.DragDrop
{
    public interface IDropTarget
    {
        bool DropAreaContainsPoint(Vector3 point);
        bool CollectThisObject(string id);
        void DropSuccessful(string id, GameObject gameObject);
        void DropFailed();
    }
}
