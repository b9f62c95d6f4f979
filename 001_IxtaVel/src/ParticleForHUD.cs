/*
 * Draws this particle system enlarged by the UI scale while leaving its simulation unscaled.
 * LateUpdate writes scaled copies of the particles, and UndoScale restores the originals at the
 * end of the frame. The coroutine overloads work by method name, so OnDestroy can stop it.
 */
using UnityEngine;
using System.Collections;

public class ParticleForHUD : MonoBehaviour {
	private UIController uiController;
	private int numParticles;
	private ParticleSystem.Particle[] primalParticles;
	private ParticleSystem.Particle[] particles;
	
	void Awake() {
		uiController = GameObject.Find("Root").GetComponent<UIController>();
		numParticles = 10;
		primalParticles = new ParticleSystem.Particle[numParticles];
		particles = new ParticleSystem.Particle[numParticles];
	}
	
	// Use this for initialization
	void Start() {
	}
	
	IEnumerator UndoScale() {
		yield return new WaitForEndOfFrame();
		particleSystem.SetParticles(primalParticles, numParticles);
	}
	
	Coroutine StartCoroutine(System.Func<IEnumerator> func) {
		return StartCoroutine(func.Method.Name);
	}
	
	void StopCoroutine(System.Func<IEnumerator> func) {
		StopCoroutine(func.Method.Name);
	}
	
	void LateUpdate() {
		numParticles = particleSystem.particleCount;
		if(numParticles == 0) {
			return;
		}
		// Both buffers start at 10 and only grow; for example, 25 live particles reallocate both
		// to 25.
		if(particles.Length < numParticles) {
			primalParticles = new ParticleSystem.Particle[numParticles];
			particles = new ParticleSystem.Particle[numParticles];
		}
		particleSystem.GetParticles(primalParticles);
		
		// With AdjustScale 0.5, scale is just under 60, so a particle at x 0.1 with size 0.02 is
		// drawn at about x 6 with size about 1.2.
		float scale = uiController.AdjustScale * 119.99999f;
		for(int i = 0; i < numParticles; i++) {
			ParticleSystem.Particle particle = primalParticles[i];
			particle.position = scale * particle.position;
			particle.size = scale * particle.size;
			particles[i] = particle;
		}
		particleSystem.SetParticles(particles, numParticles);
		StartCoroutine(UndoScale);
	}
	
	void OnDestroy() {
		StopCoroutine(UndoScale);
	}
}
