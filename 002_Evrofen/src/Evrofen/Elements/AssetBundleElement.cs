/*
 * Loads a named asset from an AssetBundle and passes it on through one of two outputs. The Bundle
 * input only stores the bundle. Each name sent to GetAssetByName then triggers a load, so the
 * bundle has to arrive first. IsTextAsset chooses between loading a TextAsset and loading a
 * generic Unity object wrapped in a VSObject.
 */
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements {
	[ElementDefinition(
		Name = "AssetBundle",
		Path = "Unity Subsystem/AssetBundle",
		Tooltip = "Load asset from AssetBundle",
		Color = "#00FF86FF"
	)]
	public class AssetBundleElement : Element, IOutputPointParse {

		#region Field

		public bool IsTextAsset;
		private AssetBundle _assetBundle;
		#endregion

		#region INPUT POINT
		public INPUT_POINT<AssetBundle> Bundle = new INPUT_POINT<AssetBundle>();
		public INPUT_POINT<string> GetAssetByName = new INPUT_POINT<string>();		
		#endregion

		#region OUTPUT POINT		
		public OUTPUT_POINT<TextAsset> TextAsset = new OUTPUT_POINT<TextAsset>();
		public OUTPUT_POINT<VSObject> UnityObjectAsset = new OUTPUT_POINT<VSObject>();
		#endregion

		#region Events

		public override void Constructor() {
			Bundle.Handler = BundleHandler;
			GetAssetByName.Handler = GetAssetByNameHandler;
		}

		private void BundleHandler(AssetBundle bundle) {
			_assetBundle = bundle;
		}
		
		private void GetAssetByNameHandler(string assetName) {
			// If no bundle has been received yet, the name is dropped with no log and no output. A
			// failed load logs an error and fires nothing.
			if (_assetBundle != null) {
				if (IsTextAsset) {
					var asset = _assetBundle.LoadAsset<TextAsset>(assetName);
					if (asset != null) {
						TextAsset.Execute(asset);
					} else {
						Debug.LogErrorFormat("[Evrofen VS]: Element [{0}] error loading asset [{1}] from AssetBundle", name, assetName);
					}				
				} else {
					var asset = _assetBundle.LoadAsset(assetName);
					if (asset != null) {
						UnityObjectAsset.Execute(new VSObject(asset));
					} else {
						Debug.LogErrorFormat("[Evrofen VS]: Element [{0}] error loading asset [{1}] from AssetBundle", name, assetName);
					}	
				}	
			}
		}
		
		#endregion
		
		#region OutputPoints

		/// <summary>
		/// Lists only the output that the current IsTextAsset setting can fire.
		/// </summary>
		public Dictionary<string, object> GetOutputPoints() {
			var points = new Dictionary<string, object>();
			if (IsTextAsset) {
				points.Add("TextAsset", TextAsset);
			} else {
				points.Add("UnityObjectAsset", UnityObjectAsset);
			}
			return points;
		}

		#endregion
	}
}
