/*
 * Fades a scene object's renderers in or out over Time seconds. TimerEnumerator first collects
 * either the SpriteRenderers or all renderer materials under SceneObject, storing an alpha factor
 * for each. It then returns a coroutine that steps a value from 1 to 0 for Hide or 0 to 1 for
 * Show, optionally remapped by Curve, and scales every factor by it. A run that is not broken
 * resets the base timer and fires Complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "TweenVisible",
		Path = "Tweens/Complex",
		Tooltip = "Hide or show a scene object",
		Color = "#C27EFFFF"
	)]
	public class TweenVisible : TimerAbstract {
		#region Field

		[ViewInDiagram]
		public TweenVisibleType VisibleType;

		#endregion

		#region INPUT POINT

		[ViewInDiagram]
		public float Time;

		public float TargetVisible;

		public bool IsSprite;

		public VARIABLE_LINK<VSObject> SceneObject = new VARIABLE_LINK<VSObject>();

		[HideInDiagram]
		public VARIABLE_LINK<AnimationCurve> Curve = new VARIABLE_LINK<AnimationCurve>();
		#endregion

		private Dictionary<SpriteRenderer, float> _spriteRenderers = new Dictionary<SpriteRenderer, float>();
		private Dictionary<Material, float> _materials = new Dictionary<Material, float>();
		
		#region Events

		protected override IEnumerator TimerEnumerator() {
			GetRenderers();
			switch (VisibleType) {
				case TweenVisibleType.Hide:
					return IsSprite 
						? VisibleChangeTimer(1f, 0f, SetVisibleSprite) 
						: VisibleChangeTimer(1f, 0f, SetVisibleGameObject);
				case TweenVisibleType.Show:
					return IsSprite 
						? VisibleChangeTimer(0f, 1f, SetVisibleSprite) 
						: VisibleChangeTimer(0f, 1f, SetVisibleGameObject);
				default:
					return null;
			}			
		}

		private void SetVisibleSprite(float value) {
			var resValue = Curve.VariableWasSet ? Curve.Value.Evaluate(value) : value;
			foreach (var spriteRenderer in _spriteRenderers.Keys) {
				// Alpha is set to the stored factor times the value, not relative to the original
				// alpha, and rgb stay unchanged. A factor of 0.8 with value 0.5 gives 0.4.
				spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, _spriteRenderers[spriteRenderer] * resValue);
			}
		}
		
		private void SetVisibleGameObject(float value) {		
			var resValue = Curve.VariableWasSet ? Curve.Value.Evaluate(value) : value;	
			foreach (var material in _materials) {
				foreach (var renderMaterial in _materials.Keys) {
					renderMaterial.color = new Color(renderMaterial.color.r, renderMaterial.color.g, renderMaterial.color.b, _materials[renderMaterial] * resValue);
				}
			}
		}
		
		private void GetRenderers() {
			// Each run collects its renderers anew.
			_spriteRenderers.Clear();
			_materials.Clear();
			GameObject target = SceneObject.Value.Get<GameObject>();
			if (target != null) {
				if (IsSprite) {
					SpriteRenderer[] renderers = target.GetComponentsInChildren<SpriteRenderer>();
					foreach (SpriteRenderer renderer in renderers) {
						// The factor is the gap between TargetVisible and the current alpha, so
						// TargetVisible 0 with alpha 0.8 stores 0.8.
						_spriteRenderers.Add(renderer, Mathf.Abs(TargetVisible - renderer.color.a));
					}	
				} else {
					Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
					foreach (Renderer renderer in renderers) {
						foreach (Material material in renderer.materials) {
							_materials.Add(material, Mathf.Abs(TargetVisible - material.color.a));	
						}
					}	
				}
			} else {
				// The dictionaries stay empty, so the timer still runs its full time and fires
				// Complete without changing anything.
				Debug.LogWarningFormat("[Evrofen VS]: SceneObject is null or was destroyed. [Element: {0}]", name);
			}
		}
		
		private IEnumerator VisibleChangeTimer(float from, float to, Action<float> changeAction) {
			var currentTime = 0f;
			do {
				if (breakTimer) yield break;
				// The field Time hides the UnityEngine class, hence the full name.
				currentTime += UnityEngine.Time.deltaTime;
				if (currentTime > Time) {
					currentTime = Time;
				}
				// A Time of zero or less jumps straight to the end value, and the loop exits after
				// one pass. With Time 1 and 0.25 s frames, Show steps through 0.25, 0.5, 0.75 and
				// 1 before Curve.
				var value = Time > 0 ? Mathf.Lerp(from, to, currentTime / Time) : to;
				changeAction(value);
                
				if (currentTime < Time) {
					yield return null;
				}
			} while (currentTime != Time && !breakTimer);

			if (!breakTimer) {
				ResetEnumerators();
				Complete.Execute();
			}
		}

		#endregion
	}
}
