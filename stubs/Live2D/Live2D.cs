// Stand-in for live2d.Live2D of the Live2D Cubism 2 SDK: library start and end. There is nothing to
// set up or release without drawing.
namespace live2d
{
	public class Live2D
	{
		public static void init()
		{
		}

		public static void dispose()
		{
		}
	}
}
