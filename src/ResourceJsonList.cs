/*
 * Holds versioned JSON resource entries that Initialize maps into the static resourceJsonList.
 */
using UnityEngine;
using LitJson;

public class ResourceJsonList
{
    public struct ResourceJson
    {
    	public int ver;
    	public string jsonName;
    };
    
	public static ResourceJson[] resourceJsonList;

    public static void Initialize(string json)
    {
        ResourceJsonList reslist = JsonMapper.ToObject<ResourceJsonList>(json);
    }
}
