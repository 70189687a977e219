/*
 * Holds a village's state: its territory, its citizens and its production coins. Setting size
 * redraws the borders and rebuilds the list of cells the village owns, and TileHandler uses that
 * list to find its owner. Coins grow by perTurnProduction each StartTurn and drop through
 * SubtractCost. Every change updates the three labels taken from the General panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VillageController : Interacable
{
    public int initialSize = 1;
    private int _size;   

    private List<Vector2Int> _tiles = new List<Vector2Int>();
    public List<Vector2Int> tiles { get => _tiles; }

    public int size { 
        get => _size;
        // Every assignment, including the one in Start, respawns the borders and recomputes the
        // tiles.
        set
        {
            _size = value;
            OnSizeChange();
        }
    }

    private int _citizens = 1;
    public int citizens { get => _citizens; }

    private int _productionCoins = 1;
    public int productionCoins { get => _productionCoins; }

    private int _perTurnProduction = 1;
    public int perTurnProduction { get => _perTurnProduction; }


    #region UI

    [Space]
    [Header("UI")]
    [SerializeField]
    Transform General = null;
    [SerializeField]
    Transform BuildBtn = null;
    [SerializeField]
    Transform BuildMenu = null;

    TextMeshProUGUI citizensLabel = null;
    TextMeshProUGUI productionLabel = null;
    TextMeshProUGUI perTurnLabel = null;
    #endregion
    // Start is called before the first frame update

    private void Start()
    {
        // General's first three children must hold the citizens, production and per-turn labels,
        // in that order.
        citizensLabel = General.GetChild(0).GetComponent<TextMeshProUGUI>();
        productionLabel = General.GetChild(1).GetComponent<TextMeshProUGUI>();
        perTurnLabel = General.GetChild(2).GetComponent<TextMeshProUGUI>();

        

        size = initialSize;
        UpdateUI();
    }

    void OnSizeChange()
    {
        GameManager.instance.map.SpawnBorders(this);

        _tiles.Clear();
        Vector2Int center = GameManager.instance.ToVector2Int(transform.position);
        GameObject[,] grid = GameManager.instance.map.tiles;

        int maxX = grid.GetUpperBound(0);
        int maxY = grid.GetUpperBound(1);

        // Every grid cell is checked, and each one needs a tile object. A cell is kept if both
        // axes are within size of the center. For example, size 1 at (4,4) covers x and y from 3
        // to 5, which is 9 cells.
        for (int x = grid.GetLowerBound(0); x <= maxX; x++)
        {
            for (int y = grid.GetLowerBound(1); y <= maxY; y++)
            {
                GameObject tile = grid[x, y];

                Vector2Int vector2Dpos = GameManager.instance.ToVector2Int(tile.transform.position);
                if (vector2Dpos.x <= center.x + size && vector2Dpos.x >= center.x - size && vector2Dpos.y <= center.y + size && vector2Dpos.y >= center.y - size)
                {
                    _tiles.Add(vector2Dpos);
                }
            }
        }
    }

    public void Spawn(Interacable interacable)
    {
        if (GameManager.instance.GetUnit(GameManager.instance.ToVector2Int(transform.position)) != null) return; //Check if there is a unit at the worldPos, if so => abort spawn

        // Handle turn setting
        Unit unit = (Unit)interacable;
        // A freshly spawned unit has its moves already spent, so it cannot act until its budget is
        // renewed.
        if (unit!=null) unit.moves = unit.movesPerTurn;

        GameManager.instance.SpawnInteractable(interacable, GameManager.instance.ToVector2Int(transform.position));
        
    }

    public override void StartTurn()
    {
        _productionCoins += _perTurnProduction;
        UpdateUI();
    }

    public void SubtractCost(int cost)
    {
        // Callers such as TileHandler only offer purchases whose cost is at most productionCoins.
        _productionCoins -= cost;
        UpdateUI();
    }

    public bool Contains(TileHandler tile)
    {
        foreach (Vector2Int pos in tiles)
        {
            if (GameManager.instance.ToVector2Int(tile.transform.position) == pos)
            {
                return true;
            }
        }
        return false;
    }

    private void UpdateUI()
    {
        citizensLabel.text = _citizens + " Citizen";
        // The plural "s" is added only above 1, so 0 and 1 both use the singular form.
        if (_citizens > 1) citizensLabel.text += "s";

        productionLabel.text = _productionCoins + " Production Coin";
        if (_productionCoins > 1) productionLabel.text += "s";

        if (_perTurnProduction>1) perTurnLabel.text = _perTurnProduction + " Coins per Turn";
        else perTurnLabel.text = _perTurnProduction + " Coin per Turn";

    }

    public override void OnFocus()
    {
        base.OnFocus();
        
        // Focusing always resets the panel to show the build button with the menu closed.
        BuildBtn.gameObject.SetActive(true);
        BuildMenu.gameObject.SetActive(false);
    }
}
