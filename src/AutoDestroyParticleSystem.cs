using UnityEngine;

/// <summary>
/// Auto destroy particle system.
/// This script allows you to have particle systems which self destructs when they are done playing.
/// </summary>
public class AutoDestroyParticleSystem : MonoBehaviour
{
	private ParticleSystem ps;
	void Start()
	{
		// Looked up by type name once; without a ParticleSystem component, ps stays null and the
		// object is never destroyed.
		ps = (ParticleSystem)GetComponent("ParticleSystem");
	}
	
	void Update()
	{
		// If the particle system has finished playing, destroy it
		if ( ps != null && ps.IsAlive() == false )
			GameObject.Destroy(gameObject);
	}
}
