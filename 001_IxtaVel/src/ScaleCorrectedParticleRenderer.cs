/*
 * Renders copies of another particle system's particles, scaled by the UI scale and moved only by
 * the source's position and rotation. Start keeps this system from emitting on its own, and
 * LateUpdate replaces its particles every frame.
 */
using UnityEngine;

public class ScaleCorrectedParticleRenderer : MonoBehaviour {
	private ParticleSystem parentParticleSystem = null;
	public ParticleSystem ParentParticleSystem { set { parentParticleSystem = value; } }
	private ParticleSystem.Particle[] particles;
	private UIController uiController;
	
	void Awake() {
		uiController = GameObject.Find("Root").GetComponent<UIController>();
		particles = new ParticleSystem.Particle[10];
	}
	
	// Use this for initialization
	void Start() {
		particleSystem.loop = false;
		particleSystem.playOnAwake = false;
		particleSystem.enableEmission = false;
		renderer.castShadows = false;
		renderer.receiveShadows = false;
    }

	static Vector3 TransformPositionRT(Transform transform, Vector3 position) {
		return transform.rotation * position + transform.position;
	}
	
	void LateUpdate() {
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		// Needs ParentParticleSystem set before the first frame; the buffer starts at 10 and grows
		// to the source's particle count.
		if(particles.Length < parentParticleSystem.particleCount) {
			particles = new ParticleSystem.Particle[parentParticleSystem.particleCount];
		}
		
		float scale = uiController.AdjustScale * 119.99999f;
		
		int numParticlesAlive = parentParticleSystem.GetParticles(particles);
		Transform parentTransform = parentParticleSystem.transform;
		for(int i = 0; i < numParticlesAlive; i++) {
			ParticleSystem.Particle particle = particles[i];
			Vector3 p = scale * particle.position;
			// Treats positions as local to the source: with the source at x 5, no rotation and a
			// scale of 60, a particle at x 0.1 lands at x 11.
			particle.position = TransformPositionRT(parentTransform, p);
			particle.size = scale * particle.size;
			particles[i] = particle;
		}
		particleSystem.SetParticles(particles, numParticlesAlive);
	}
}
