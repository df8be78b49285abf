/*
 * Adds a sound definition, shown in the diagram, to the set/get element base.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class SetGetSoundAbstract<T> : SetGetAbstract<T>
    {
        [ViewInDiagram]
        public SoundDefinition Sound;
    }
}
