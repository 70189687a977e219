/*
 * Drives clicks on map tiles through Game and checks selection, highlighted reach, movement with
 * the camera following, and the pathfinder's routes and costs. Each test starts a fresh seeded
 * game with Play.Start and reshapes the map with Paint or SwitchTile wherever it needs known
 * terrain. It then clicks by tile coordinates and reads back the focus, the unit positions and the
 * Highlight clones on the world canvas.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class ClickTests
{
    [Fact]
    public void ClickingASettlerSelectsItAndClickingAHighlightedTileMovesIt()
    {
        Game game = Start();
        Settler settler = SettlerOf(game, 0);
        Vector2Int from = Pos(game, settler);

        game.Click(from.x, from.y);
        Assert.Same(settler, game.manager.currentPlayer.focus);
        // Once the settler is selected, the rendered screen is expected to end with its Settle
        // button.
        Assert.EndsWith(", Settle\n", game.Screen());
        List<Vector2Int> reach = Highlights(game);
        Assert.NotEmpty(reach);
        // Highlights and GetMoveablePos must agree: every highlighted tile is standable and is
        // reported as reachable by the settler.
        Assert.All(reach, p => Assert.True(game.map.TileStandable(p) && settler.GetMoveablePos().Contains(p)));

        // A distance of exactly 1 picks a straight neighbour; a diagonal one is about 1.41 away.
        Vector2Int to = reach.First(p => Vector2Int.Distance(p, from) == 1);
        Vector3 camera = Camera.main.transform.position;
        game.Click(to.x, to.y);
        Assert.Equal(to, Pos(game, settler));
        // The camera must move by the same world offset as the unit's one-tile step; the check
        // uses Vector3's == operator.
        Assert.True(Camera.main.transform.position == camera + game.manager.ToVector3(to - from));
        // moves counts what has been spent, so one straight step spends 1, and afterwards only
        // tiles one straight step from the new place stay highlighted.
        Assert.Equal(1, settler.moves);
        Assert.All(Highlights(game), p => Assert.Equal(1, Vector2Int.Distance(p, to)));
    }

    [Fact]
    public void AClickOutOfReachSelectsTheTileAndTheOtherPlayersUnitShowsNoHighlights()
    {
        Game game = Start();
        Settler mine = SettlerOf(game, 0), theirs = SettlerOf(game, 1);
        Vector2Int from = Pos(game, mine), there = Pos(game, theirs);
        // Grass of radius 2 around the settler makes its whole reach standable, so the two-step
        // target used below exists.
        Paint(game, game.grass, from, 2);
        game.Click(from.x, from.y);

        // Column 11 or 0, on the far side of the 12-wide map, is at least six tiles away and out
        // of reach.
        Vector2Int far = from.x < 6 ? new Vector2Int(11, from.y) : new Vector2Int(0, from.y);
        game.Click(far.x, far.y);
        Assert.Equal(from, Pos(game, mine));
        // A click out of reach leaves the unit where it is and focuses the clicked tile, which
        // gets a TileFrame child.
        Assert.IsType<TileHandler>(game.manager.currentPlayer.focus);
        Assert.NotNull(game.map.tiles[far.x, far.y].transform.Find("TileFrame(Clone)"));

        game.Click(there.x, there.y);
        Assert.Same(theirs, game.manager.currentPlayer.focus);
        Assert.Empty(Highlights(game));

        // a unit with no moves left stays
        game.Click(from.x, from.y);
        // Distance exactly 2 is two straight tiles, so the move spends both moves and the
        // following click on from cannot move the unit back.
        Vector2Int step = Highlights(game).First(p => Vector2Int.Distance(p, from) == 2);
        game.Click(step.x, step.y);
        game.Click(from.x, from.y);
        Assert.Equal(step, Pos(game, mine));
        Assert.Equal(2, mine.moves);
    }

    [Fact]
    public void PathsGoAroundWaterAndReachIsBoundedByRangeAndMovesLeft()
    {
        Game game = Start();
        // Grass from (0,0) to (6,6) gives known terrain, and water at (2,0) and (2,1) then blocks
        // the direct route from (1,0) to (3,0).
        Paint(game, game.grass, new Vector2Int(3, 3), 3);
        game.map.SwitchTile(game.water, new Vector2Int(2, 0));
        game.map.SwitchTile(game.water, new Vector2Int(2, 1));
        Pathfinder pathfinder = game.manager.pathfinder;

        Vector2Int[] path = pathfinder.FindPath(new Vector2Int(1, 0), new Vector2Int(3, 0)).ToArray();
        Assert.Equal(new Vector2Int(3, 0), path.Last());
        Assert.All(path, p => Assert.True(game.map.TileStandable(p)));
        // Zip pairs each tile with the one before it; under 1.5 admits straight steps (1) and
        // diagonal ones (about 1.41) but no jumps.
        Assert.All(path.Skip(1).Zip(path), s => Assert.True(Vector2Int.Distance(s.First, s.Second) < 1.5f));
        // A water tile as goal gives null rather than a path.
        Assert.Null(pathfinder.FindPath(new Vector2Int(1, 0), new Vector2Int(2, 1)));
        // One diagonal step from (0,0) to (1,1) costs the square root of 2, about 1.4142, compared
        // to 4 decimal places.
        Assert.Equal(Mathf.Sqrt(2), pathfinder.totalCost(pathfinder.FindPath(new Vector2Int(0, 0), new Vector2Int(1, 1))), 4);

        // two moves reach two steps straight and one diagonal; a range of one, or one move left, less
        game.manager.SpawnInteractable(game.settler, new Vector2Int(3, 4));
        game.Frames();
        // Setting fpt between the two spawns gives only the second unit the value 1, which the
        // comment above calls a range of one.
        game.settler.stats.fpt = 1;
        game.manager.SpawnInteractable(game.settler, new Vector2Int(5, 2));
        game.Frames();
        // Skip(1) passes over the player's starting settler, leaving the two units spawned here in
        // spawn order.
        Unit[] units = game.manager.currentPlayer.Interactables.OfType<Unit>().Skip(1).ToArray();
        // On open grass, 12 tiles are reachable: 8 neighbours plus the 4 tiles two straight steps
        // away; Distinct removes repeated entries.
        Assert.Equal(12, units[0].GetMoveablePos().Distinct().Count());
        Assert.Equal(8, units[1].GetMoveablePos().Distinct().Count());
        units[0].MoveTo(new Vector3(3, 0, 3));
        game.Frames();
        // After one move, the one move left reaches only the 4 straight neighbours.
        Assert.Equal(4, units[0].GetMoveablePos().Distinct().Count());

        // the long way round a wall; no way out where water closes a tile in
        for (int y = 2; y < 5; y++) game.map.SwitchTile(game.water, new Vector2Int(2, y));
        Assert.Equal(8 + 2 * Mathf.Sqrt(2), pathfinder.totalCost(pathfinder.FindPath(new Vector2Int(1, 0), new Vector2Int(3, 0))), 4);
        // Water of radius 1 around (5,5) with grass put back on (5,5) alone leaves a standable
        // tile ringed by water, so no path leads out of it.
        Paint(game, game.water, new Vector2Int(5, 5), 1);
        game.map.SwitchTile(game.grass, new Vector2Int(5, 5));
        Assert.Null(pathfinder.FindPath(new Vector2Int(5, 5), new Vector2Int(3, 3)));
    }
}
