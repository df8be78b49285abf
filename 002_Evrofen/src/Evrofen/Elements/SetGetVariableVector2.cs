/*
 * Declares the Vector2 form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet
 * path.
 */
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableVector2", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of Vector2 variable", Color = @"#FFEB04FF")]
    public class SetGetVariableVector2 : SetGetVariableAbstract<Vector2>
    { }

}
