/*
 * Fills content with 50 instances of unit stacked downward, each offset by its own height. It then
 * sets content's height to 50 times unit's height so scrolling covers them all. For example, a
 * height of 80 places items at y 0, -80, … -3920 in a content area 4000 tall.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollPanel : MonoBehaviour {
	private int index;
	public GameObject unit;
	public GameObject content;
	List<GameObject> list = new List<GameObject>();

	void Start () {
		Initilalize();
	}

	public void Initilalize(){

		for(int i = 0 ; i < 50 ; i++){
			GameObject gameObject = Instantiate(unit) as GameObject;
			list.Add(gameObject);
			gameObject.transform.SetParent(content.transform.transform);
			gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f,-(gameObject.GetComponent<RectTransform>().sizeDelta.y*i) );
		}

		content.GetComponent<RectTransform>().sizeDelta = new Vector2 (0f,50f*unit.GetComponent<RectTransform>().sizeDelta.y);


	}
}
