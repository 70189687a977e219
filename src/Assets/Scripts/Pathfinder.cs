/*
 * A* grid pathfinding over the map. The constructor builds one Node per cell, and every FindPath
 * call reuses those nodes. FindPath expands the open node with the lowest fCost, recording parents
 * and costs, and rebuilds the route as a stack once the target is closed. totalCost then sums the
 * Euclidean step lengths of such a stack and empties it. Unit uses both calls to decide which
 * nearby cells it can reach with its remaining moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder
{
    /// <summary>
    /// One node per map cell, indexed [x, y]. It is sized from map.size when constructed.
    /// </summary>
    Node[,] nodes;
    /// <summary>
    /// Nodes that have been discovered but not yet expanded. FindPath recreates this list, and
    /// Close moves nodes out of it.
    /// </summary>
    List<Node> openList;
    List<Node> closedList;

    MapController map;

    public Pathfinder(MapController map)
    {
        this.map = map;

        nodes = new Node[map.size.x, map.size.y];
        for (int x = 0; x < map.size.x; x++)
        {
            for(int y = 0;y<map.size.y;y++)
            {
                // Walkability is sampled here once, but FindPath samples it again for each
                // neighbour it examines.
                nodes[x, y] = new Node(new Vector2Int(x, y), map.TileStandable(new Vector2Int(x,y)));
            }
        }
    }

    public Stack<Vector2Int> FindPath(Vector2Int startPos, Vector2Int targetPos)
    {
        // A blocked start or target returns null without searching, the same result as an
        // unreachable target.
        if (!map.TileStandable(startPos) || !map.TileStandable(targetPos)) return null;

        openList = new List<Node>();
        closedList = new List<Node>();

        openList.Add(nodes[startPos.x,startPos.y]);

        // The search is capped at 1000 expansions. A longer search returns null as if no path
        // existed.
        for (int i = 0;i<1000;i++)
        {
            if (openList.Count == 0) return null;

            // Closing the chosen node before the target check means the target is only accepted
            // once it is the cheapest open node.
            Node current = GetLowestF(openList);
            Close(current);

            if(current.pos == targetPos)
            {
                Stack<Vector2Int> path = new Stack<Vector2Int>();
                // The stack is built from the target back through the parent links. Pushing in
                // that order leaves startPos on top, so popping yields the cells from start to
                // target, both included.
                current = nodes[targetPos.x,targetPos.y];

                path.Push(current.pos);

                while (current.pos != startPos)
                {
                    path.Push(current.parent.pos);
                    current = current.parent;
                }
                return path;
            }


            List<Node> neighbours = new List<Node>();
            Vector2Int[] neighboursDir = new Vector2Int[]
            {
                new Vector2Int(0,-1),
                new Vector2Int(0,1),
                new Vector2Int(-1,0),
                new Vector2Int(1,0),
                new Vector2Int(-1,-1),
                new Vector2Int(-1,1),
                new Vector2Int(1,-1),
                new Vector2Int(1,1)
            };

            foreach (Vector2Int dir in neighboursDir)
            {
                Vector2Int neighbourPos = current.pos + dir;

                if (neighbourPos.x >= 0 && neighbourPos.x <= map.size.x-1 && neighbourPos.y >= 0 && neighbourPos.y <= map.size.y-1)
                {
                    // The map's standable state is re-read here, so the node reflects tiles that
                    // changed after construction.
                    nodes[neighbourPos.x, neighbourPos.y].walkable = map.TileStandable(neighbourPos);

                    if (!nodes[neighbourPos.x, neighbourPos.y].walkable) continue;

                    if (closedList.Contains(nodes[neighbourPos.x, neighbourPos.y])) continue;

                    neighbours.Add(nodes[neighbourPos.x, neighbourPos.y]);
                }
            }

            foreach (Node node in neighbours)
            {
                bool open = openList.Contains(node);
                // A node that is already open is only re-parented when this route is strictly
                // cheaper. Every step, diagonal or straight, adds 1 to gCost.
                if (open && current.gCost + 1 >= node.gCost) continue;

                node.parent = current;
                node.gCost = current.gCost + 1;
                // The heuristic is the squared straight-line distance. For example, (2,3) towards
                // (5,7) gives 9 + 16 = 25.
                node.hCost = Mathf.Pow(node.pos.x - targetPos.x,2) + Mathf.Pow(node.pos.y - targetPos.y,2);

                if (!open) openList.Add(node);
            }
        }

        return null;
    }

    /// <summary>
    /// This pops every entry, so the caller's stack is empty afterwards. The cost is the
    /// straight-line length per step: the path (0,0),(1,1),(1,2) costs √2 + 1 ≈ 2.41.
    /// </summary>
    public float totalCost(Stack<Vector2Int> path)
    {
        // An empty stack costs 0. A single-cell path also costs 0, because the loop never runs.
        if (path.Count == 0) return 0;


        Vector2Int basis = path.Pop();

        float cost = 0;

        while (path.Count>0)
        {
            Vector2Int step = path.Pop();

            cost += Mathf.Sqrt(Mathf.Pow(step.x - basis.x, 2) + Mathf.Pow(step.y - basis.y, 2));

            basis = step;
        }

        return cost;
    }
    void Close(Node node)
    {
        openList.Remove(node);
        closedList.Add(node);
    }

    /// <summary>
    /// The scan uses a strict less-than comparison, so ties go to the earliest node in the list.
    /// FindPath checks for an empty list before calling this, because index 0 must exist.
    /// </summary>
    Node GetLowestF(List<Node> list)
    {
        int smallest = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].fCost < list[smallest].fCost) smallest = i;
        }

        return list[smallest];
    }

    class Node
    {
        public Vector2Int pos;
        public Node parent = null;
        public bool walkable;

        public float gCost=0;
        public float hCost=0;

        public Node(Vector2Int pos, bool walkable=true, Node parent=null)
        {
            this.pos = pos;
            this.walkable = walkable;
        }
        public float fCost
        {
            get
            {
                return gCost + hCost;
            }
        }
        public override string ToString() => $"gCost: {gCost} | hCost: {hCost} | fCost: {fCost} | parent: {parent} | pos: {pos}";
    }
}
