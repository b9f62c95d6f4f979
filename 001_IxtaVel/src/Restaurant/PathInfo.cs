/*
 * Holds one walking path as world points, together with a door furniture.
 */
using MapSystem;
using UnityEngine;

namespace Restaurant
{
    public class PathInfo
    {
        public Vector3[] Path { get; set; }
        public Furniture Door { get; set; }
    }
}
