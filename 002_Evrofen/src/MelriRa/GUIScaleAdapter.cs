/*
 * On Start, widens the canvas scaler's reference resolution by a configured coefficient when the
 * screen is wider than a configured aspect ratio.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;
using UnityEngine.UI;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "GUI Scale Adapter", Path = "_MelriRa/Common", Tooltip = "GUI Scale Adapater")]
	public class GUIScaleAdapter: Element
	{
		[ViewInDiagram]
		public VSObject CurrentCanvasScaler;
		
		public GUIScaleAdapter()
		{
		}

		private void Start()
		{
			Setting localSetting = SingletonElement<SettingDB>.Instance["GameLocalSetting"];
			float aspect = (float)Screen.width / Screen.height;
			float coefficient = localSetting.GetParamterValue<float>("GUIScaleCoefficient");
			float aspectForApply = localSetting.GetParamterValue<float>("AspectForApplyCoefficient");
			// For example, a 2400x1080 screen gives aspect 2.22. With a threshold of 2.0 and a
			// coefficient of 1.2, a 1920x1080 reference becomes 2304x1080, and the height stays
			// the same.
			if (aspect > aspectForApply)
			{
				CanvasScaler scaler = CurrentCanvasScaler.Get<CanvasScaler>();
				scaler.referenceResolution = new Vector2(scaler.referenceResolution.x * coefficient, scaler.referenceResolution.y);
			}
		}
	}
}
