using UnityEngine;

/// <summary>
/// Shows the selected stage's map, with its ground, and hides the others.
/// </summary>
public class MapController : MonoBehaviour
{
    public enum MapName
    {
        ST_Tutorial,
        ST_1,
        ST_2,
        ST_3
    }

    [SerializeField] private GameObject[] maps;     // 맵 오브젝트 (MapName 순서)

    public void LoadMap(MapName mapName)
    {
        for (int i = 0; i < maps.Length; i++)
        {
            maps[i].SetActive(i == (int)mapName);
        }
    }
}
