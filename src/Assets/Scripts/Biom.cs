/*
 * A biome asset used in map generation: the tiles it offers, its edge tile, and the village that
 * settling inside it creates.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Biom", menuName = "Custom/Biom")]
public class Biom : ScriptableObject
{
    public Tile[] tiles;
    public Tile borderTile;
    public Village village;
    public int count = 0;
}
