/*
 * Registers typed array-item elements for Color, float, int, string, Vector2, Vector3, Vector4 and
 * VSObject arrays. Each subclass only fixes the element type and its diagram entry, and the item
 * behaviour comes from ArrayItemsAbstract. The VSObject variant alone overrides the containment
 * search so that items are compared by the objects they wrap.
 */
namespace Evrofen.Elements
{
	using UnityEngine;

	[ElementDefinition(Name = "ArrayColorItems", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in Color array", Color = "#FFEB04FF")]
	public class ArrayColorItems : ArrayItemsAbstract<Color>
	{

	}

	[ElementDefinition(Name = "ArrayFloatItems", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in float array", Color = "#FFEB04FF")]
	public class ArrayFloatItems : ArrayItemsAbstract<float>
	{

	}

	[ElementDefinition(Name = "ArrayIntItems", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in int array", Color = "#FFEB04FF")]
	public class ArrayIntItems : ArrayItemsAbstract<int>
	{

	}

	[ElementDefinition(Name = "ArrayStringItems", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in string array", Color = "#FFEB04FF")]
	public class ArrayStringItems : ArrayItemsAbstract<string>
	{

	}

	[ElementDefinition(Name = "ArrayVector2Items", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in Vector2 array", Color = "#FFEB04FF")]
	public class ArrayVector2Items : ArrayItemsAbstract<Vector2>
	{

	}

	[ElementDefinition(Name = "ArrayVector3Items", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in Vector3 array", Color = "#FFEB04FF")]
	public class ArrayVector3Items : ArrayItemsAbstract<Vector3>
	{

	}

	[ElementDefinition(Name = "ArrayVector4Items", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in Vector4 array", Color = "#FFEB04FF")]
	public class ArrayVector4Items : ArrayItemsAbstract<Vector4>
	{

	}

	[ElementDefinition(Name = "ArrayVSObjectItems", Path = "Utils/Array/Items", Tooltip = "Get an array item or check for its existence in VSObject array", Color = "#FFEB04FF")]
	public class ArrayVSObjectItems : ArrayItemsAbstract<VSObject>
	{
		/// <summary>
		/// Scans from index 0 and returns the first index whose Obj equals value.Obj, or -1 when
		/// there is no match or the array is empty. For example, if only the item at index 2 wraps
		/// the same object, the result is 2. The wrapped objects must match, not the VSObject
		/// wrappers.
		/// </summary>
		protected override int ChekingValueContains(VSObject value)
		{
			for (int i = 0; i < Variable.Value.Length; i++)
			{
				var item = Variable.Value[i];
				if (item.Obj.Equals(value.Obj))
				{
					return i;
				}
			}
			return -1;
		}
	}
}
