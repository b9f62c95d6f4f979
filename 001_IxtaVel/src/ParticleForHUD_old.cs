/*
 * Hides this particle system's renderer and instead renders a child copy through
 * ScaleCorrectedParticleRenderer, which shares the material and reads this system's particles.
 */
using UnityEngine;

public class ParticleForHUD_old : MonoBehaviour {		
	
	void Awake() {
		GameObject obj = new GameObject("ScaleCorrectedParticleRenderer");
		obj.transform.parent = transform;
		// Placed at the world origin without rotation; the copy's LateUpdate keeps it there.
		obj.transform.position = Vector3.zero;
		obj.transform.rotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.AddComponent<ParticleSystem>();
		obj.renderer.sharedMaterial = renderer.sharedMaterial;
		ScaleCorrectedParticleRenderer scpr = obj.AddComponent<ScaleCorrectedParticleRenderer>();
		scpr.ParentParticleSystem = particleSystem;
		renderer.enabled = false;
	}
	
	// Use this for initialization
	void Start() {		
	}
	
	// Update is called once per frame
	void Update() {
	}
}
