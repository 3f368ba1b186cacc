using UnityEngine;
using System.Collections;

//Fix shuriken starting lag
public class CFX_ShurikenThreadFix : MonoBehaviour 
{
	/// <summary>
	/// Filled in OnEnable and reused by WaitFrame, so it covers only the child systems that were
	/// active at enable time.
	/// </summary>
	ParticleSystem[] systems;
	
	void OnEnable()
	{
		//Disable emission
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in systems)
		{	ps.enableEmission = false;
		}
		
		StartCoroutine("WaitFrame");
	}
	
	//Enable emission after frame
	IEnumerator WaitFrame ()
	{
		yield return null; //Wait a frame
		foreach(ParticleSystem ps in systems)	//Enable emission and burst
		{
			ps.enableEmission = true;
			// Play(true) also restarts each system's children, which replays their bursts.
			ps.Play(true);
		}
	}
}
