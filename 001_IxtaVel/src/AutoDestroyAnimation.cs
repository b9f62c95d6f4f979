using UnityEngine;

public class AutoDestroyAnimation : MonoBehaviour {
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void LateUpdate () 
    {
        // Checked in LateUpdate so the last frame of the animation has been applied first.
        if( !animation.isPlaying ) {
            // パーティクルがあったら親子関係を解除して、個別に消滅
            foreach( var particle in transform.GetComponentsInChildren<ParticleSystem>() ) {
                // Unparented particles survive the Destroy below, so their emission is turned off
                // and they fade out on their own.
                particle.transform.parent = null;
                particle.enableEmission = false;
            }
            Destroy( gameObject );
        }
	}
}
