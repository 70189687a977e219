using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// the game keeps static state (GameManager.instance), so tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the tests read off the example's scene.</summary>
static class Play
{
    public static Game Start(int seed = 1)
    {
        var game = new Game(seed);
        // The frames run the scene's startup before any test reads it.
        game.Frames();
        return game;
    }

    public static Player PlayerOf(Game game, int index) => game.manager.transform.GetChild(index).GetComponent<Player>();
    public static Settler SettlerOf(Game game, int player) => PlayerOf(game, player).GetComponentInChildren<Settler>();
    public static Vector2Int Pos(Game game, Component c) => game.manager.ToVector2Int(c.transform.position);

    /// <summary>
    /// Reach is read back from the positions of the highlight objects on the world canvas.
    /// </summary>
    public static List<Vector2Int> Highlights(Game game) => game.map.worldCanvas.transform.Cast<Transform>()
        .Where(t => t.name == "Highlight(Clone)").Select(t => game.manager.ToVector2Int(t.position)).ToList();

    /// <summary>Switches the tiles in the square around center to tile, within the map.</summary>
    public static void Paint(Game game, Tile tile, Vector2Int center, int radius)
    {
        for (int x = center.x - radius; x <= center.x + radius; x++)
            for (int y = center.y - radius; y <= center.y + radius; y++)
                if (x >= 0 && y >= 0 && x < game.map.size.x && y < game.map.size.y)
                    game.map.SwitchTile(tile, new Vector2Int(x, y));
        // Clearing focus means the next click selects afresh instead of acting for the old focus.
        // The frames apply the switched tiles.
        game.manager.currentPlayer.focus = null;
        game.Frames();
    }
}
