/*
 * Runs the match: on Start it shows turn 1, builds the map, creates the pathfinder from it, and
 * gives every named player a settler on a random standable tile, in that order, because spawning
 * reads the built tiles. Each player is a child GameObject, and the interactables it owns are that
 * object's children, which is how the position lookups find them. NextTurn hands control to the
 * next player and, after the last one, advances the turn counter before firing the turn-start
 * callbacks. Other code reaches it through the static instance set in Awake.
 */
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    //singelton start
    public static GameManager instance;

    /// <summary>
    /// A second GameManager only logs a warning; it is not destroyed, and instance keeps pointing
    /// at the first one.
    /// </summary>
    void Awake()
    {
        if (instance != null)
            Debug.LogWarning("More than one instance of GameManager found!");
        else
            instance = this;
    }
    //singelton end

    #region callback
    public delegate void StartTurn();
    /// <summary>
    /// Fired on every NextTurn, after the current player's own StartTurn.
    /// </summary>
    public event StartTurn OnStartTurn;
    #endregion

    public Player currentPlayer { get { return _currentPlayer; } }

    public string[] playerNames;
    public MapController map;
    public Pathfinder pathfinder;

    [Header("UI/UX")]
    public GlobalUIHandler GlobalUI;
    public GameObject InfoSign, TileFrame, ButtonPrefab;

    [Header("Unit Prefabs")]
    public Unit Settler;

    [HideInInspector] public int currentTurn;
    public readonly int maxTurn = 30;

    private Player _currentPlayer;
    private Player[] players;

    private void Start()
    {
        currentTurn = 1;
        GlobalUI.SetTurnInfo(currentTurn, maxTurn);

        map.Build();
        pathfinder = new Pathfinder(map);

        SpawnPlayers();
    }

    private void SpawnPlayers()
    {
        players = new Player[playerNames.Length];
        for (int i = 0; i < playerNames.Length; i++)
        {
            // Each player gets its own GameObject under the manager, named like "Red (Player)".
            players[i] = (new GameObject(playerNames[i] + " (Player)")).AddComponent<Player>();
            players[i].transform.parent = transform;

            //spawning the settler of this player
            Vector2Int pos;
            // Redraws random cells until one is standable.
            do
            {
                pos = new Vector2Int(UnityEngine.Random.Range(0, map.size.x), UnityEngine.Random.Range(0, map.size.y));
            }
            while (!map.getTile(pos).standable);
            SpawnInteractable(Settler, pos, players[i]);
        }
        // The first name in playerNames moves first.
        _currentPlayer = players[0];
    }

    public void SpawnInteractable(Interacable interactablePrefab, Vector2Int pos, Player player = null)
    {
        if (player == null)
            player = _currentPlayer;

        // The instance is parented to the player's transform, which GetInteractable and GetUnit
        // scan; creating it runs Interacable.Awake, which registers it through AddCallback.
        Interacable i = Instantiate(interactablePrefab.gameObject, player.transform).GetComponent<Interacable>();
        i.transform.position = new Vector3(pos.x, 0, pos.y);
        player.AddInteractable(i);
    }

    /// <summary>
    /// Village callbacks go to the front of the invocation list, so every village runs its
    /// StartTurn before any other interactable.
    /// </summary>
    public void AddCallback(Interacable i)
    {
        if (i is VillageController)
            OnStartTurn = new StartTurn(i.StartTurn) + OnStartTurn;
        else
            OnStartTurn += new StartTurn(i.StartTurn);
    }

    public void NextTurn()
    {
        int index = 0;
        // Wraps to 0 after the last player: with 3 players and current index 2, the index becomes
        // 0 and the turn counter rises. With one player the index stays 0, so every call is a new
        // turn and focus is kept.
        if (players.Length > 1)
        {
            index = GetPlayerIndex(_currentPlayer) + 1;
            if (!(index < players.Length))
                index = 0;

            // Clearing focus runs OnUnfocus on the outgoing player's focused object.
            _currentPlayer.focus = null;
            _currentPlayer = players[index];
        }

        if (index == 0)
        {
            currentTurn++;
            GlobalUI.SetTurnInfo(currentTurn, maxTurn);
        }

        _currentPlayer.StartTurn();
        OnStartTurn();
    }

    /// <summary>
    /// Removes ownership before destroying; Interacable.OnDestroy then drops its turn callback.
    /// </summary>
    public void Despawn(Interacable interactable)
    {
        interactable.player.RemoveInteractable(interactable);
        Destroy(interactable.gameObject);
    }

    /// <summary>
    /// Scans each player's direct children in player order and returns the first whose position
    /// equals (x, 0, y) under Unity's approximate Vector3 equality, or null if none matches.
    /// </summary>
    public Interacable GetInteractable(Vector2Int pos)
    {
        for (int i = 0; i < players.Length; i++)
        {
            foreach (Transform child in players[i].transform)
            {
                Interacable interactable = child.GetComponent<Interacable>();
                if (interactable != null)
                {
                    if (interactable.transform.position == new Vector3(pos.x, 0, pos.y))
                        return interactable;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Same scan as GetInteractable, but it only considers children with a Unit component.
    /// </summary>
    public Unit GetUnit(Vector2Int pos)
    {
        for (int i = 0; i < players.Length; i++)
        {
            foreach (Transform child in players[i].transform)
            {
                Unit unit = child.GetComponent<Unit>();
                if (unit != null)
                {
                    if (unit.transform.position == new Vector3(pos.x, 0, pos.y))
                        return unit;
                }
            }
        }
        return null;
    }

    public Vector2Int ToVector2Int(Vector3 pos)
    {
        // Truncates toward zero: (2.9, 0, 4.2) gives (2, 4), with world z becoming grid y.
        return new Vector2Int((int)pos.x, (int)pos.z);
    }
    public Vector3 ToVector3(Vector2Int pos)
    {
        return new Vector3(pos.x, 0, pos.y);
    }

    /// <summary>
    /// Compares by reference and throws if the player is not in the players array.
    /// </summary>
    private int GetPlayerIndex(Player player)
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (player.Equals(players[i]))
                return i;
        }
        throw new Exception(player + " is not in the players array!");
    }
}
