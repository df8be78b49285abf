using System;
using DG.Tweening;
using DorvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = System.Random;

namespace Evrofen.Elements
{
}
