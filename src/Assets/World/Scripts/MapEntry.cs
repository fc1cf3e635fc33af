/*
 * On start, initializes the game models first, then builds the map under this object.
 */
using UnityEngine;


public class MapEntry : MonoBehaviour
{
    void Start()
    {
        Singleton<GameLogicManager>.Instance.InitModels();
        Singleton<GameLogicManager>.Instance.InitGameMap(this.transform);
    }
}
