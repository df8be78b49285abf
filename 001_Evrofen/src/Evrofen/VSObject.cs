using System;
using UnityEngine;

namespace Evrofen
{
    [Serializable]
    public class VSObject
    {
        public string HolderId;
        public string Id;

        private UnityEngine.Object _obj;
        private bool _objNotFinded;
        public UnityEngine.Object Obj
        {
            get
            {
                if (_obj == null && ! _objNotFinded)
                {
                    _obj = MonoBehaviourSingleton<VSCore.DiagramController>.Instance.GetObject(Id);
                    if (_obj == null)
                    {
                        _objNotFinded = true;
                    }
                }

                return _obj;
            }
        }

        public VSObject() { }
        public VSObject(UnityEngine.Object obj)
        {
            _obj = obj;
        }

        public override string ToString()
        {
            string objName = "Null";
            string objType = "Null";

            if (Obj != null)
            {
                objName = Obj.name;
                objType = Obj.GetType().Name;
            }

            return "VSObject: [Name] = {0}, [Type] = {1} ".Fmt(objName, objType);
        }
    }
}
