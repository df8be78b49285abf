/*
 * Declares the Color form of SetGetVariableAbstract, listed under the Utils/Variable/SetGet path.
 */
using UnityEngine;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "SetGetVariableColor", Path = @"Utils/Variable/SetGet", Tooltip = @"Set and Get value of Color variable", Color = @"#FFEB04FF")]
    public class SetGetVariableColor : SetGetVariableAbstract<Color>
    { }

}
