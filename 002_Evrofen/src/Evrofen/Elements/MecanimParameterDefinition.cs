/*
 * Serializable record of one animator parameter: the Name that Mecanim elements pass to the
 * animator, and its expected type stored as an int.
 */
namespace Evrofen.Elements
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;

	[Serializable]
	public class MecanimParameterDefinition : IWrapperData
	{
		public string Name;
		public int DataType;

		public MecanimParameterDefinition(AnimatorControllerParameterType dataType)
		{
			DataType = (int)dataType;
		}

		public KeyValuePair<string, string> GetInfo()
		{
			return new KeyValuePair<string, string>("ParameterName", Name);
		}
	}
}
