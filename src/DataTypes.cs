/*
 * Names the scenes that Common.currentScene tracks; DataTypes holds no members.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public enum ScenePosition
{
    Intro,
    MainLobby,
    StagePopup,
    InGame,
    Loading,
    ShopPopup,
    MultiPlayMode
}

public class DataTypes : MonoBehaviour
{
    
}
