/*
 * Registers typed array-sampling elements for Color, float, int, string, Vector2 and Vector3
 * arrays under Utils/Array/Sampling. Every class is empty, so the sampling behaviour comes
 * entirely from ArraySamplingAbstract. Each subclass only fixes the element type and gives the
 * diagram its own name, tooltip and colour for that type.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	/// <summary>
	/// The generic argument alone decides which array type the element reads. The attribute only
	/// describes how the element appears.
	/// </summary>
	[ElementDefinition(Name = "ArrayColorSampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from Color array", Color = "#FFEB04FF")]
	public class ArrayColorSampling : ArraySamplingAbstract<Color>
	{

	}

	[ElementDefinition(Name = "ArrayFloatSampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from float array", Color = "#FFEB04FF")]
	public class ArrayFloatSampling : ArraySamplingAbstract<float>
	{

	}

	[ElementDefinition(Name = "ArrayIntSampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from int array", Color = "#FFEB04FF")]
	public class ArrayIntSampling : ArraySamplingAbstract<int>
	{

	}

	[ElementDefinition(Name = "ArrayStringSampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from string array", Color = "#FFEB04FF")]
	public class ArrayStringSampling : ArraySamplingAbstract<string>
	{

	}

	[ElementDefinition(Name = "ArrayVector2Sampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from Vector2 array", Color = "#FFEB04FF")]
	public class ArrayVector2Sampling : ArraySamplingAbstract<Vector2>
	{

	}

	[ElementDefinition(Name = "ArrayVector3Sampling", Path = "Utils/Array/Sampling", Tooltip = "Iterative sampling of items from Vector3 array", Color = "#FFEB04FF")]
	public class ArrayVector3Sampling : ArraySamplingAbstract<Vector3>
	{

	}
}
