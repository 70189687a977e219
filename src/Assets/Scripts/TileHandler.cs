/*
 * This is the scene object for one map cell. At Start it spawns the tile's prefab, adds a matching
 * collider and tags itself "Tile". Each turn, StartTurn finds which of the current player's
 * villages contains this cell. That village decides whether a resource sign appears and which
 * modifications are shown while the tile is focused. BuyTile then builds the chosen modification
 * and charges its cost to that village.
 */
using System;
using UnityEngine;

public class TileHandler : Interacable
{
    public Tile tileInfo;
    GameObject InfoSign = null;
    GameObject TileFrame = null;
    [HideInInspector]
    public Tile toBuild;

    private VillageController _village = null;
    /// <summary>
    /// Null outside a village of the current player. StartTurn recomputes it.
    /// </summary>
    public VillageController village { get => _village; }


    void Start()
    {
        Instantiate(tileInfo.tilePrefab,transform);

        // The collider reuses the prefab's mesh, so the prefab needs a MeshFilter.
        transform.gameObject.AddComponent<MeshCollider>().sharedMesh = tileInfo.tilePrefab.GetComponent<MeshFilter>().sharedMesh;
        transform.tag = "Tile";
    }

    public void SpawnInfoSign()
    {
        // At most one sign exists at a time. The sign is raised one unit above the tile and its
        // rotation is reset.
        if (InfoSign == null)
        {
            InfoSign = Instantiate(GameManager.instance.InfoSign, transform);
            InfoSign.GetComponentInChildren<SpriteRenderer>().sprite = tileInfo.recourceIcon;
            InfoSign.transform.position += Vector3.up;
            InfoSign.transform.eulerAngles = Vector3.zero;
        }
    }
    public void DespawnInfoSign()
    {
        Destroy(InfoSign);
    }

    public void SpawnTileFrame()
    {
        if (TileFrame == null)
        {
            TileFrame = Instantiate(GameManager.instance.TileFrame, transform);
        }
    }
    public void DespawnTileFrame()
    {
        Destroy(TileFrame);
    }

    public void BuyTile()
    {
        // This needs toBuild to be set and village to be non-null, because the cost goes to the
        // village that owns this tile.
        GameManager.instance.map.BuildOnFocus(toBuild);
        village.SubtractCost(toBuild.productionCost);
    }

    public override void OnFocus()
    {
        base.OnFocus();

        float offset = 0.02f;
        
        // The focus animation moves up by 0.02, then down to -0.02, then back to 0, each over 0.1
        // s, for 0.3 s in total.
        LeanTween.moveY(this.gameObject, offset, 0.1f).setEaseOutQuint().setOnComplete(() =>
        LeanTween.moveY(this.gameObject, -offset, 0.1f).setEaseOutQuint().setOnComplete(() =>
        LeanTween.moveY(this.gameObject, 0f, 0.1f).setEaseOutBounce()));

        ShowMidificationOptions();
    }

    public override void StartTurn()
    {
        _village = null;
        // Only the first village that contains this tile is kept.
        foreach (Interacable interacable in GameManager.instance.currentPlayer.Interactables)
        {
            if(interacable is VillageController)
            {
                VillageController villageController = (VillageController)interacable;
                if (villageController.Contains(this))
                {
                    _village = villageController;
                    break;
                }

            }
        }

        if (village == null) return;

        #region Recource Icon Handling
        if(tileInfo.IsRecource)
        {
            bool permission = false;
            // The resource sign appears if any single modification is affordable.
            for(int i = 0; i<tileInfo.modifications.Length; i++)
            {
                if (tileInfo.modifications[i].productionCost <= village.productionCoins)
                {
                    permission = true;
                    break;
                }
            }
            if(permission) SpawnInfoSign();
        }
        #endregion

        if (inFocus) ShowMidificationOptions();
    }
    void ShowMidificationOptions()
    {
        #region Show Modification UI
        if (village != null)
        {
            for (int i = 0; i < tileInfo.modifications.Length; i++)
            {
                // Each affordable modification gets its own UI entry by index. With 3 coins and
                // modifications costing 2 and 5, only index 0 is shown.
                if (tileInfo.modifications[i].productionCost <= village.productionCoins)
                {
                    GameManager.instance.GlobalUI.ShowRecourceUI(this, i);
                }
            }
        }
        #endregion
    }

    public override void OnUnfocus()
    {
        base.OnUnfocus();
        DespawnTileFrame();

        GameManager.instance.GlobalUI.HideRecourceUI();
    }
}
