/*
 * Holds an index; the virtual Initialize does nothing here.
 */
using UnityEngine;

public class DraggableUnit : MonoBehaviour {

	public int index;

	public virtual void Initialize(int iIndex) {

	}

}
