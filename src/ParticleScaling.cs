/*
 * Propagates a uniform x/y scale down a particle hierarchy. On Awake, each object finds its direct
 * children that have a ParticleSystem, adds a ParticleScaling to any that lack one, keeps them in
 * Children, and applies its own world x scale. SetScale sets localScale with z fixed at 1 and
 * recurses into Children.
 */
using UnityEngine;


/// <summary>
/// パーティクルのサイズを調整してくれるスクリプト
/// </summary>
public class ParticleScaling : MonoBehaviour 
{
	//======================================================================
	// Valuables
	//======================================================================
	private ParticleSystem MyParticle;
	private ParticleScaling[] Children;

	
	//======================================================================
	// Unity's functions
	//======================================================================
	void Awake () 
	{
		MyParticle = GetComponent<ParticleSystem>();
		// Only the x component of the world scale is read, so y and z take the x value.
		float scale = MyParticle.transform.lossyScale.x;
		
		// パーティクルを持つ子供をカウント
		int cnt = 0;
		for(int i = 0; i < this.transform.childCount; i++)
		{
			if(transform.GetChild(i).GetComponent<ParticleSystem>()!=null)
			{
				cnt++;
			}
		}
		
		// パーティクル持つ子供に、ParticleScaling を付ける
		// ついでに Children に参照を保持しておく
		Children = new ParticleScaling[cnt];
		int c=0;
		for(int i = 0; i < this.transform.childCount; i++)
		{
			if(transform.GetChild(i).GetComponent<ParticleSystem>()!=null)
			{
				if(transform.GetChild(i).GetComponent<ParticleScaling>()==null)
				{
					transform.GetChild(i).gameObject.AddComponent<ParticleScaling>();
				}
				Children[c++] = transform.GetChild(i).GetComponent<ParticleScaling>();
			}
		}
		
		// オリジナルの大きさをセット
		SetScale(scale);
	}
	
	
	//======================================================================
	// public functions
	//======================================================================
	/// <summary>
	/// 大きさを再設定する
	/// </summary>
	/// <param name='iScale'>
	/// Scale.
	/// </param>
	public void SetScale(float iScale){
		NetLog.Log.d("SetScale.....", iScale);
		transform.localScale = new Vector3(iScale, iScale, 1);
		for(int i=0; Children != null && i < Children.Length; i++)
		{
			Children[i].SetScale(iScale);
		}
	}
	public void OnWillRenderObject()
	{
	}
}
