/*
 * Reads or writes the tint colour of the cached SpriteRenderer. The set/get flow comes from
 * GameObjectComponentSetGetAbstract, and these overrides only map it to the color property.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "SpriteSetGetColor", Path = "Unity Subsystem/Sprite", Tooltip = "Set or get the sprite color", Color = "#00FF86FF")]
	public class SpriteSetGetColor : GameObjectComponentSetGetAbstract<SpriteRenderer, Color>
	{
		protected override Color ComponentGetValue()
		{
			return cacheComponent.color;
		}

		protected override void ComponentSetValue(Color value)
		{
			cacheComponent.color = value;
		}
	}
}
