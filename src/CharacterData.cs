/*
 * Holds a character id and a sort index; the constructor sets charId through Init.
 */
using LitJson;
using UnityEngine;

public class CharacterData
{
    public int charId = 0;
    public int sortIndex = 0;
    public CharacterData(int iCharId)
    {
        Init(iCharId);
    }
    public void Init(int iCharId)
    {
        this.charId = iCharId;
    }
}
