/*
 * Polls the attached particle system every half second once enabled, and when neither it nor its
 * children hold live particles, deactivates or destroys the whole object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour 
{
	public bool OnlyDeactivate;
	
	void OnEnable()
	{
        StartCoroutine ("CheckIfAlive");
    }
   
    IEnumerator CheckIfAlive ()
	{
        while(true) 
		{
			yield return new WaitForSeconds(0.5f);
            if(!GetComponent<ParticleSystem>().IsAlive(true)) 
			{
            	if(OnlyDeactivate)
				{
                	gameObject.SetActive(false);
                }
            	else
				{
               		GameObject.Destroy(gameObject);
            	}
                break;
            }
        }
    }
}
