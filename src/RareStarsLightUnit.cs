/*
 * Holds a rarity Image, a serialized array of sprite lists, and a ShimobeData field. It has no
 * methods.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RareStarsLightUnit : MonoBehaviour
{
	[SerializeField]
	private Image Rare;

	/// <summary>
	/// Wraps Sprite[] so that Unity can serialize an array of sprite arrays.
	/// </summary>
	[Serializable]
	public struct SpriteList {
		public Sprite[] Sprites;
	}

	[SerializeField]
	private SpriteList[] RareSprites;

	private ShimobeData MyShimobeData;
}
