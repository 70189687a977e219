/*
 * Drives the screen UI: the turn label, a pause menu, a yes/no dialog and a panel of build
 * buttons. The dialog serves two actions, settling and building; the Permission methods record
 * which one and its source, and PermissionGranted later carries it out. Building flows from
 * ShowRecourceUI, which remembers the tile and adds a button, through that button's
 * PermissionToBuild, to PermissionGranted calling BuyTile.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GlobalUIHandler : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI turnInfo = null;

    #region pauseMenu
    public GameObject pauseMenu = null;
    /// <summary>
    /// True while any of the four panels is open.
    /// </summary>
    public bool menuActive
    {
        get
        {
            if (pauseMenu.activeSelf)
                return true;
            else if (AskPermissionMenu.gameObject.activeSelf)
                return true;
            else if (RecourceUI.activeSelf)
                return true;
            else if (ResearchMenu.gameObject.activeSelf)
                return true;
            return false;
        }
    }

    private void Update()
    {
        // Because the pause menu itself counts as open, Cancel can open it but not close it;
        // Continue closes it.
        if (Input.GetButtonDown("Cancel") && !menuActive)
        {
            pauseMenu.SetActive(!pauseMenu.activeSelf);
        }
    }

    public void Continue()
    {
        pauseMenu.SetActive(!pauseMenu.activeSelf);
    }

    public void Settings()
    {

    }

    public void Exit()
    {
        // Application.Quit has no effect when running in the editor.
        Application.Quit();
    }
    #endregion

    #region changeTileMenu

    /// <summary>
    /// Chooses which action PermissionGranted performs.
    /// </summary>
    private enum PermissionType
    {
        Settle,
        BuildVillageExtention
    }

    public ReplaceMenuHandler AskPermissionMenu = null;
    private Settler settlerSource;
    private TileHandler tileSource;
    private PermissionType permissionType;

    public void PermissionToSettle(Tile tile, Settler source)
    {
        permissionType = PermissionType.Settle;
        AskPermissionMenu.text = "This action will remove " + tile.name + " from this tile.";
        AskPermissionMenu.gameObject.SetActive(true);

        //save source of this action; needed if permission is granted
        settlerSource = source;
    }

    /// <summary>
    /// Needs tileSource to have been set by ShowRecourceUI. It sets toBuild again because several
    /// buttons share one tile handler, and each click must select its own modification.
    /// </summary>
    public void PermissionToBuild(Tile tile)
    {
        permissionType = PermissionType.BuildVillageExtention;
        tileSource.toBuild = tile;
        AskPermissionMenu.text = "Build a " + tile.name
            + " for " + tile.productionCost + " Production Coins?";
        AskPermissionMenu.gameObject.SetActive(true);
    }

    public void PermissionGranted()
    {
        // Does nothing unless the dialog is open.
        if (AskPermissionMenu.gameObject.activeSelf)
        {
            switch (permissionType)
            {
                case PermissionType.Settle:
                    // The tile under the settler is reset to its biom's base tile before Settle
                    // runs.
                    GameManager.instance.map.ReplaceToBase(GameManager.instance.ToVector2Int(settlerSource.transform.position));
                    settlerSource.Settle();
                    break;
                case PermissionType.BuildVillageExtention:
                    tileSource.BuyTile();
                    break;
            }
            AskPermissionMenu.gameObject.SetActive(false);
        }
    }
    #endregion

    #region recourceMenu
    public GameObject RecourceUI = null;
    private List<Tile> ButtonsInRecourceUI = new List<Tile>();
    public Transform ResearchMenu;

    public void ShowRecourceUI(TileHandler tileHandler, int modification)
    {
        Tile tile = tileHandler.tileInfo;
        // Each modification is offered once until HideRecourceUI clears the list.
        if (ButtonsInRecourceUI.Contains(tile.modifications[modification]))
            return;

        tileSource = tileHandler;
        tileHandler.toBuild = tile.modifications[modification];

        ButtonsInRecourceUI.Add(tile.modifications[modification]);
        GameObject recourceButton = Instantiate(GameManager.instance.ButtonPrefab, RecourceUI.transform.GetChild(0));
        // The listener captures this call's tile and modification index, so each button asks about
        // its own modification.
        recourceButton.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() => PermissionToBuild(tile.modifications[modification]));

        // The button needs a child named Icon with an Image; it shows the icon of the tile being
        // modified.
        recourceButton.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = tile.recourceIcon;
        RecourceUI.SetActive(true);
    }

    public void HideRecourceUI()
    {
        foreach (Transform button in RecourceUI.transform.GetChild(0).transform)
        {
            Destroy(button.gameObject);
        }
        // Clearing the list lets the same modifications be shown again.
        ButtonsInRecourceUI.Clear();
        RecourceUI.SetActive(false);
    }
    #endregion

    #region infoUI
    public void SetTurnInfo(int current, int max)
    {
        // For example "Turn 3 / 30".
        turnInfo.text = "Turn " + current + " / " + max;
    }
    #endregion
}
