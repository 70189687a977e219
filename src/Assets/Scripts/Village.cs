/*
 * This asset pairs a village prefab, which must carry a VillageController, with the ground tile
 * placed under it when settling.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Village", menuName = "Custom/Village")]
public class Village : ScriptableObject
{
    public GameObject prefab;
    public Tile groundTile;
}
