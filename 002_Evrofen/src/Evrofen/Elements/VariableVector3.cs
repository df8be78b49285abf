/*
 * Closes the generic Variable base over Vector3, listed under the Variable/Base path.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "Vector3", Path = "Variable/Base", Tooltip = "Variable of Vector3 type", Color = "#00FFFFFF")]
    public class VariableVector3 : Variable<Vector3>
    { }

}
