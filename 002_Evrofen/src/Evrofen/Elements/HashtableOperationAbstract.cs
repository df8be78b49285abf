/*
 * Base for elements that work on a Hashtable reached through a variable link.
 */
using System.Collections;
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class HashtableOperationAbstract : Element
    {
        public VARIABLE_LINK<Hashtable> Variable = new VARIABLE_LINK<Hashtable>();
    }
}
