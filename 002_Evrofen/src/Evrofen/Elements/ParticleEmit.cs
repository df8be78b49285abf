/*
 * Emits a burst of particles from the target ParticleSystem. EmitCount is offered as the internal
 * value, and whatever value reaches SetValueToParam is the particle count.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "ParticleEmit", Path = "Unity Subsystem/Particle System", Tooltip = "Emit particles from a particle system", Color = "#00FF86FF")]
	public class ParticleEmit : VSObjectSetAbstract<ParticleSystem, int>
	{
		[ViewInDiagram]
		public int EmitCount;

		protected override int GetInternalValue()
		{
			return EmitCount;
		}

		protected override void SetValueToParam(int value)
		{
			unityObject.Emit(value);
		}
	}
}
