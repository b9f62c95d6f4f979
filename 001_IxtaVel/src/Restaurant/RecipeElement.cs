/*
 * Holds four 32-bit attribute flag words for a recipe, either zeroed or copied from another
 * instance.
 */
namespace Restaurant
{
	/// <summary>
	/// レシピ属性.
	/// </summary>
	public class RecipeElement
	{
		/// <summary>属性フラグの要素数.</summary>
		public const int ELEMENT_NUM = 4;

		/// <summary>属性フラグ.</summary>
		public uint[] flgs;

		/// <summary>
		/// 生成_
		/// </summary>
		public RecipeElement()
		{
			flgs = new uint[ELEMENT_NUM];
			for (int i = 0;i < ELEMENT_NUM;i++){
				flgs[i] = 0;
			}
		}

		public RecipeElement(RecipeElement src_element)
		{
			// Allocates a new array, so changing the copy never alters src_element's flags.
			flgs = new uint[ELEMENT_NUM];
			for (int i = 0;i < ELEMENT_NUM;i++){
				flgs[i] = src_element.flgs[i];
			}
		}
	}
}
