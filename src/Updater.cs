/*
 * Base class giving subclasses an overridable per-frame update that receives the delta time.
 */
using UnityEngine;

public class Updater : MonoBehaviour
{
	public virtual void UpdateGameManager(float iDeltaTime)
	{
		
	}
}
