/*
 * The base class for all movable units. MoveTo sets a target that FixedUpdate eases towards and
 * charges moves for the grid distance. When motion stops, the unit rebuilds the list of cells it
 * can reach this turn using the shared Pathfinder and refreshes the map highlights. CanMoveTo
 * checks a destination against that list. Subclasses supply OnAction for their buttons, and
 * MovesLeft is the shared gate on the remaining move budget.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class Unit : Interacable
{
    public UnitStats stats;
    Vector3 targetPos;
    [HideInInspector]
    public GameObject mesh = null;

    public int movesPerTurn = 1;
    /// <summary>
    /// The number of moves spent. The remaining budget is movesPerTurn − moves.
    /// </summary>
    public int moves = 0;
    bool isMoving=false;
    /// <summary>
    /// These are the cells reachable this turn. The list is cleared when motion starts and rebuilt
    /// when it stops.
    /// </summary>
    List<Vector2Int> moveablePos;


    public abstract void OnAction(Button button);

    void Start()
    {      
        targetPos = transform.position;
        mesh = transform.GetComponentInChildren<MeshRenderer>().gameObject;
        moveablePos = new List<Vector2Int>();
        UpdateMoveablePos();
    }
    private void OnDestroy()
    {
        GameManager.instance.map.DeleteHighlights();
        // The unit is taken off GameManager's turn event. The subscription itself happens
        // elsewhere.
        GameManager.instance.OnStartTurn -= StartTurn;
    }

    private void FixedUpdate()
    {
        if (Vector3.Distance(transform.position, targetPos) > .01)
        {
            // Each physics step closes 20% of the remaining gap. Within 0.01 the unit snaps to the
            // target, which triggers OnStopMoving.
            transform.position = Vector3.Lerp(transform.position, targetPos, .2f);

            if (!isMoving) OnStartMoving();
        } else
        {
            transform.position = targetPos;

            if (isMoving) OnStopMoving();
        }
    }

    public override void StartTurn()
    {
        if(player.focus==this)
        {
            GameManager.instance.map.SpawnHighlights(this);
        }        
    }

    public void MoveTo(Vector3 pos)
    {       
        Vector3 oldPos = targetPos;
        targetPos = pos;

        UpdateRotation(oldPos);


        // The cost is the ceiling of the grid distance from the current position. A diagonal step
        // of √2 costs 2 moves.
        float distance = Vector2Int.Distance(GameManager.instance.ToVector2Int(pos), GameManager.instance.ToVector2Int(transform.position));
        moves+= Mathf.CeilToInt(distance);
    }

    public void SetColor(Color color)
    {
        // The colour goes on the second material of the first child renderer, so that renderer
        // needs at least two materials.
        GetComponentInChildren<Renderer>().materials[1].color = color;
    }

    public override void OnFocus()
    {
        if (GameManager.instance.currentPlayer == player)
        {
            base.OnFocus();

            if (MovesLeft(1)) GameManager.instance.map.SpawnHighlights(this);
        }
    }
    public override void OnUnfocus()
    {
        base.OnUnfocus();

        GameManager.instance.map.DeleteHighlights();
    }

    protected bool MovesLeft(float requiredMoves)
    {
        // For example, with 1 move per turn and 0 spent, MovesLeft(1) is true, and after one move
        // it is false.
        return (movesPerTurn - moves >= requiredMoves);
    }

    void OnStartMoving()
    {
        isMoving = true;
        GameManager.instance.map.DeleteHighlights();
        moveablePos.Clear();
    }
    void OnStopMoving()
    {
        isMoving = false;
        UpdateMoveablePos();
        GameManager.instance.map.SpawnHighlights(this);
    }

    public void UpdateMoveablePos()
    {
        int pt = stats.fpt;
        MapController map = GameManager.instance.map;

        // The loop scans a square with a radius of stats.fpt cells. With fpt = 1, that is the
        // eight cells around the unit, excluding its own cell.
        for (int x = -pt; x <= pt; x++)
        {
            for (int y = -pt; y <= pt; y++)
            {
                int localX = (int)(this.transform.localPosition.x + x);
                int localY = (int)(this.transform.localPosition.z + y);

                if ((x == 0 && y == 0) || localX < 0 || localX >= map.size.x ||localY < 0|| localY >= map.size.y) continue;
                else
                {
                    GameObject tile = map.tiles[localX, localY];
                    if (tile != null && map.TileStandable(new Vector2Int(localX, localY)))
                    {
                        Vector2Int start = new Vector2Int((int)transform.position.x, (int)transform.position.z);
                        Vector2Int target = new Vector2Int(localX, localY);

                        // The path is read from the unit's world x and z, truncated to ints.
                        Stack<Vector2Int> path = GameManager.instance.pathfinder.FindPath(start, target);


                        // totalCost empties the path. A cell is kept only if its Euclidean path
                        // length fits the remaining moves.
                        if (path != null && MovesLeft(GameManager.instance.pathfinder.totalCost(path)))
                        {
                            moveablePos.Add(new Vector2Int(localX, localY));
                        }
                    }
                }
            }

        }
    }
    public bool CanMoveTo(Vector3 pos)
    {
        if(MovesLeft(1))
        {
            for (int i = 0; i < moveablePos.Count; i++)
            {
                // The world x and z must equal the stored cell exactly.
                if (pos.x == moveablePos[i].x && pos.z == moveablePos[i].y)
                    return true;
            }
        }

        return false;        
    }

    void UpdateRotation(Vector3 oldPos)
    {
        // Each axis is reduced to its sign. The yaw then depends on direction: −x gives 0°, +x
        // gives 180°, −z gives 270° and +z gives 90°. Each diagonal reuses one of these angles,
        // and a zero move leaves the rotation unchanged.
        Vector3 move = targetPos - oldPos;

        if (move.x > 0) move.x = 1;
        if (move.x < 0) move.x = -1;
        if (move.z > 0) move.z = 1;
        if (move.z < 0) move.z = -1;

        if (move.Equals(new Vector3(-1, 0, 0)))
        {
            mesh.transform.rotation = Quaternion.Euler(Vector3.zero);
        }
        else if (move.Equals(new Vector3(-1, 0, 1)))
        {
            mesh.transform.rotation = Quaternion.Euler(Vector3.zero);
        }
        else if (move.Equals(new Vector3(1, 0, 0)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 180f, 0));
        }
        else if (move.Equals(new Vector3(1, 0, -1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 180f, 0));
        }
        else if (move.Equals(new Vector3(0, 0, -1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 270f, 0));
        }
        else if (move.Equals(new Vector3(-1, 0, -1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 270f, 0));
        }
        else if (move.Equals(new Vector3(0, 0, 1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 90f, 0));
        }
        else if (move.Equals(new Vector3(1, 0, 1)))
        {
            mesh.transform.rotation = Quaternion.Euler(new Vector3(0, 90f, 0));
        }
    }

    public List<Vector2Int> GetMoveablePos()
    {
        // This returns the live list, so later moves change what the caller sees.
        return moveablePos;
    }
}
