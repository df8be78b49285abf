/*
 * Reads or swaps the sprite of the cached SpriteRenderer. A get wraps the sprite in a new
 * VSObject, and a set unwraps the incoming VSObject with Get<Sprite>.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "SpriteSetGetSprite", Path = "Unity Subsystem/Sprite", Tooltip = "Set a new sprite to a sprite object or get sprite from the object", Color = "#00FF86FF")]
	public class SpriteSetGetSprite : GameObjectComponentSetGetAbstract<SpriteRenderer, VSObject>
	{
		protected override VSObject ComponentGetValue()
		{
			return new VSObject(cacheComponent.sprite);
		}

		protected override void ComponentSetValue(VSObject value)
		{
			cacheComponent.sprite = value.Get<Sprite>();
		}
	}
}
