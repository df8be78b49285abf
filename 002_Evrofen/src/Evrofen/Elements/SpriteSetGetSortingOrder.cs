/*
 * Reads or writes the sorting order of the cached SpriteRenderer, where higher values draw above
 * lower ones in the same sorting layer. The set/get flow comes from
 * GameObjectComponentSetGetAbstract.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "SpriteSetGetSortingOrder", Path = "Unity Subsystem/Sprite", Tooltip = "Set or get the sprite sorting order", Color = "#00FF86FF")]
	public class SpriteSetGetSortingOrder : GameObjectComponentSetGetAbstract<SpriteRenderer, int>
	{
		protected override int ComponentGetValue()
		{
			return cacheComponent.sortingOrder;
		}

		protected override void ComponentSetValue(int value)
		{
			cacheComponent.sortingOrder = value;
		}
	}
}
