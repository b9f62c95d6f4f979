using UnityEngine;
using System.Linq;

public class AutoDestroyParticleSystem : MonoBehaviour {
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void LateUpdate () 
    {
        // All() is true when there are no ParticleSystems, so such an object is destroyed on its
        // first LateUpdate.
        if( GetComponentsInChildren<ParticleSystem>().All( ps => !ps.isPlaying ) ) {
            Destroy( gameObject );
        }
	}
}
