/*
 * Recolors every Image on this object and its active children in one call, leaving out baseImage
 * and any Image whose object name appears in exception.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 子供のGameObjectのImageをまとめて色を変更したい時に付ける
/// </summary>
public class ImageGroup : MonoBehaviour {
	void Awake () {
		
	}
	
	public void SetColor(Color col,string[] exception=null,Image baseImage=null) {
		Image[] images = this.gameObject.GetComponentsInChildren<Image>();
		
		for (int i=0;i<images.Length;i++) {
			if (images[i] != null) {
				if(images[i]!=baseImage){
					if (exception == null) {
						images[i].color = col;
					}else {
						// isException stays true, and the color is applied, only when no listed
						// name matches this Image's object.
						bool isException = true;
						for (int j=0;j<exception.Length;j++) {
							if (images[i].gameObject.name == exception[j]) {
								isException = false;
							}
						}
						if (isException) {
							images[i].color = col;
						}
					}
				}
			}
		}
	}
}
