/*
 * Component holding an unserialized IsRoot flag, true by default, with empty hooks.
 */
using UnityEngine;

public class AutoDestroyMaterials : MonoBehaviour {
    [System.NonSerialized]
    public bool IsRoot = true;

	public AutoDestroyMaterials() {
	}

    void Start() {
    }

    void OnDestroy() {
    }
}
