/*
 * A tile definition asset. It holds the visual prefab, the walking and resource flags, generation
 * weights, the build cost, and the tiles it can be turned into.
 */
using UnityEngine;

[CreateAssetMenu(menuName ="Custom/Tile", fileName = "Tile")]
public class Tile : ScriptableObject
{
    [HideInInspector]
    public GameObject tilePrefab;
    [HideInInspector]
    public bool standable;
    [HideInInspector]
    public bool randomRotation=true;
    [HideInInspector]
    public bool IsRecource=false;
    [HideInInspector]
    public int prop;
    [HideInInspector]
    public Sprite recourceIcon;
    [HideInInspector]
    public bool advanced=false;
    [HideInInspector]
    public bool inMapGeneration = true;
    [HideInInspector]
    public int productionCost=1;
    [HideInInspector]
    public float countPerHoundred = 0;  // How many of these are generated
    [HideInInspector]
    public int distance=0; // How close to the village can it spawn?

    [Space]
    public Tile[] modifications;
}
