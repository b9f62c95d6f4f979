using UnityEngine;

namespace MapSystem
{
	public static class Utility
	{
		public static bool HasAnyFlag(FurnitureType value, FurnitureType flags)
		{
			return (value & flags) != 0;
		}

		/// <summary>
		/// Point where the ray meets the floor plane (y = 0).
		/// </summary>
		public static Vector3 IntersectionZXPlane(Ray ray)
		{
			var t = -ray.origin.y / ray.direction.y;
			return ray.origin + t * ray.direction;
		}
	}
}
