using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// A way of moving Camera.main that MapCamera switches between.
	/// </summary>
	interface ICamera
	{
		/// <summary>
		/// Becomes the current camera, aiming at that position and zoom.
		/// </summary>
		void Start(MapCamera mapCamera, Vector3 position, float orthographicSize);

		/// <summary>
		/// Once a frame while it is current and no change of camera is eased.
		/// </summary>
		void Update(MapCamera mapCamera, Touch[] touches, Vector2 zoomCenter, float deltaOrthographicSize);
	}
}
