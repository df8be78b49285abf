/*
 * Base for elements that work on a list of objects reached through a variable link.
 */
using System.Collections.Generic;
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class ListOperationAbstract : Element
    {
        public VARIABLE_LINK<List<object>> Variable = new VARIABLE_LINK<List<object>>();
    }
}
