/*
 * Declares the Vector3 form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet
 * path.
 */
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableVector3", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of Vector3 variable", Color = @"#FFEB04FF")]
    public class SetGetVariableVector3 : SetGetVariableAbstract<Vector3>
    { }

}
