/*
 * A unit that can found a village. Its Settle action goes through OnAction, which spends nothing
 * itself and requires one move left. On a resource tile, the action hands over to the global UI
 * for confirmation instead of settling at once. Settling swaps the ground tile to the biome's
 * village tile, spawns the village controller, and removes the settler.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settler : Unit
{
    public void Settle()
    {
        Vector2Int localPos = GameManager.instance.ToVector2Int(transform.position);
        // The biome is looked up at the settler's grid cell, and its village asset decides what
        // gets built.
        Biom biom = GameManager.instance.map.getBiom(localPos);
        Village village = biom.village;

        if (village != null)
        {
            GameManager.instance.map.SwitchTile(village.groundTile, localPos);
            GameManager.instance.SpawnInteractable(village.prefab.GetComponent<VillageController>(), localPos);
            // The settler is despawned only after the village exists. If no village is assigned,
            // it stays in place and a warning is logged.
            GameManager.instance.Despawn(this);
        } else
        {
            Debug.LogWarning("Village for the biom: "+ biom.name + " not assigned");
        }
    }

    public override void OnAction(Button button)
    {
        if (MovesLeft(1))
        {
            // The action is matched by the button's GameObject name, so the button must be named
            // exactly "Settle".
            if (button.gameObject.name.Equals("Settle"))
            {
                Tile localTile = GameManager.instance.map.getTile(GameManager.instance.ToVector2Int(transform.position));
                
                // Settling on a resource tile first goes through PermissionToSettle, which
                // receives this settler and the tile.
                if (localTile.IsRecource)
                {                    
                    GameManager.instance.GlobalUI.PermissionToSettle(localTile, this);
                }
                else
                {
                    Settle();
                }
            }
        }
    }
}
