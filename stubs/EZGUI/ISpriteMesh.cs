// Stand-in for EZ GUI's ISpriteMesh: the mesh a sprite keeps (its four corners and material).
using UnityEngine;

public interface ISpriteMesh
{
	Vector3[] vertices { get; }
	Material material { get; }
}
