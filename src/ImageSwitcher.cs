/*
 * Holds a sprite array and puts one of them on this object's Image, or on its SpriteRenderer when
 * there is no Image. InitializeSpritesByURLs fills the array one URL at a time, loading each into
 * a temporary child placed 10000 units to the left. Each sprite is stored in order. After the last
 * load the children are destroyed and the callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageSwitcher : MonoBehaviour
{
	public static ImageSwitcher Instance { get; private set; }

	//イメージスワップでスワップさせる素材のリスト設定用変数
	public Sprite[] Sprites;
	
	void Start ()
	{
		Instance = this;
	}

	/// <summary>
	/// 画像合体し替え
	/// </summary>
	/// <returns>true:成功 false:対応した画像がなかった</returns>
	/// <param name="iIndex">sprites[No]ここで設定する数値</param>
	public bool ChangeImage( int iIndex )
	{
		// Returns false for an index at or past the end, when neither renderer exists, or when
		// that slot is empty.
		if( Sprites.Length <= iIndex ){ return false; }
		if( gameObject.GetComponent<Image>() == null && gameObject.GetComponent<SpriteRenderer>() == null ){ return false; }
		if( Sprites[iIndex] == null ){ return false; }

		// When both components exist, the Image takes precedence.
		if( gameObject.GetComponent<Image>() != null )
		{
			gameObject.GetComponent<Image>().sprite = Sprites[iIndex];
		}
		else if( gameObject.GetComponent<SpriteRenderer>() != null )
		{
			gameObject.GetComponent<SpriteRenderer>().sprite = Sprites[iIndex];
		}

		return true;
	}

	void OnDestroy(){
		SGUtils.DestroyChildren( gameObject );
	}

	public delegate void OnLoaded();
	private OnLoaded OnLoadedDelegate;
	private string[] ImageURLs;
	private int LoadIndex;
	public void InitializeSpritesByURLs( string[] iURLs, OnLoaded iOnLoaded ){
		ImageURLs = iURLs;
		OnLoadedDelegate = iOnLoaded;
		this.Sprites = new Sprite[ iURLs.Length ];
		LoadIndex = 0;
		this.LoadNext();
	}

	/// <summary>次の画像のロードへ</summary>
	private void LoadNext(){
		// An empty URL array clears the children and runs the callback at once.
		if( LoadIndex >= ImageURLs.Length ){
			SGUtils.DestroyChildren( gameObject );
			if( this.OnLoadedDelegate != null )
				this.OnLoadedDelegate();
		}else{

			string iImageURL = this.ImageURLs[ LoadIndex ];
			GameObject child = new GameObject();
			child.transform.SetParent( this.gameObject.transform );
			child.transform.localPosition = new Vector3(-10000,0,0 );

			SGTextureLoader.LoadSprite( child, iImageURL, OnLoadedOne, 100f );
		}
	}

	/// <summary>
	/// Takes the sprite from the loaded object's SpriteRenderer and stores it at LoadIndex, then
	/// requests the next URL, so loads run strictly one after another.
	/// </summary>
	private void OnLoadedOne( bool success, Object obj ) {
		this.Sprites[ LoadIndex ] = ((GameObject)obj).GetComponent<SpriteRenderer>().sprite;
		LoadIndex++;
		this.LoadNext();
	}

}
