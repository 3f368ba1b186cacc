/*
 * Applies a serialized sorting layer name and order to every Renderer on this object. This happens
 * on Awake and whenever the values change in the inspector, in edit mode too; each property setter
 * stores its value and pushes it to the renderers.
 */
using UnityEngine;


[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour {

	[SerializeField]
	private int _SortingOrder;

	[SerializeField]
	[SortingLayerAttribute]
	private string _SortingLayerName  = "Default";

	private void Awake()
	{
		SortingLayerName = _SortingLayerName;
		SortingOrder =  _SortingOrder;
	}

	private void OnValidate() 
	{
		SortingLayerName = _SortingLayerName;
		SortingOrder =  _SortingOrder;
	}

	public string SortingLayerName
	{
		get{return _SortingLayerName;}
		set
		{
			_SortingLayerName = value;
			foreach(Renderer renderer in GetComponents<Renderer>())
			{
				renderer.sortingLayerName = _SortingLayerName;
			}
		}
	}

	public int SortingOrder
	{
		get{return _SortingOrder;}
		set
		{
			_SortingOrder = value;
			foreach(Renderer renderer in GetComponents<Renderer>())
			{
				renderer.sortingOrder = _SortingOrder;
			}
		}
	}
}

internal class SortingLayerAttribute : PropertyAttribute 
{
}
