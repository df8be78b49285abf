/*
 * Sets the flip flags of a SpriteRenderer, either from the two boolean inputs or from the FlipX
 * and FlipY fields, and fires Complete after every request. The override of
 * DoActionAfterValidation appends Complete to the base call, so every handler reports completion
 * through that one path.
 */
namespace Evrofen.Elements
{
	using UnityEngine;
	using DorvoRix;

	[ElementDefinition(Name = "SpriteFlip", Path = "Unity Subsystem/Sprite", Tooltip = "Flip a sprite by x or y", Color = "#00FF86FF")]
	public class SpriteFlip : GameObjectComponentAbstract<SpriteRenderer>
	{
		public INPUT_POINT<bool> ExternalX = new INPUT_POINT<bool>();
		public INPUT_POINT<bool> ExternalY = new INPUT_POINT<bool>();
		public INPUT_POINT InternalXY = new INPUT_POINT();

		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		public bool FlipX;
		public bool FlipY;

		public override void Constructor()
		{
			base.Constructor();
			ExternalX.Handler = ExternalXHandler;
			ExternalY.Handler = ExternalYHandler;
			InternalXY.Handler = InternalXYHandler;
		}

		protected override void DoActionAfterValidation(System.Action action, System.Action errorHandler = null)
		{
			base.DoActionAfterValidation(action, errorHandler);
			// Runs after the base call whether or not the base ran the action, so Complete also
			// fires when validation fails.
			Complete.Execute();
		}

		private void ExternalXHandler(bool value)
		{
			DoActionAfterValidation(() =>
			{
				cacheComponent.flipX = value;
			});
		}

		private void ExternalYHandler(bool value)
		{
			DoActionAfterValidation(() =>
			{
				cacheComponent.flipY = value;
			});
		}

		private void InternalXYHandler()
		{
			DoActionAfterValidation(() =>
			{
				// Both flags are applied together from the fields, unlike the external inputs that
				// each set one axis.
				cacheComponent.flipX = FlipX;
				cacheComponent.flipY = FlipY;
			});
		}
	}
}
