/*
 * Asset mapping int keys to sprites. The Odin serialized base lets the dictionary be saved and
 * edited.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AddressableAssets;


[CreateAssetMenu(fileName = "StoIntSpr", menuName = "Scriptable Object/IntSprite", order = 1000)]
public class StoIntSpr : SerializedScriptableObject
{
    public Dictionary<int, Sprite> datas = new Dictionary<int, Sprite>();
}
