/*
 * Destroys its own GameObject once the attached ParticleSystem and all its child systems have
 * finished, calling the optional OnDelete callback first.
 */
using UnityEngine;

public class AutoDeleteParticle : MonoBehaviour 
{
	public delegate void OnDeleteDelegate ();

	public	OnDeleteDelegate	OnDelete{ get; set; }		// 削除される時のコールバック

	ParticleSystem				myParticleSystem;


	void Awake()
	{
		myParticleSystem = GetComponent<ParticleSystem>();
	}

	void Update()
	{
		if(myParticleSystem != null)
		{
			if(!myParticleSystem.IsAlive(true))
			{
				if(OnDelete != null)
				{
					OnDelete();
				}
				Destroy(this.gameObject);
			}
		}
	}
}
