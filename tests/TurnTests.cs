/*
 * Checks turn flow and settling. Next Turn passes play between the two players, restores moves and
 * counts a turn once both have played. Settling founds a village, asking permission first on a
 * resource tile, and villages earn coins and spawn settlers. Map generation places border tiles
 * and keeps hills apart. The Settle helper paints the settler's tile, selects the settler and
 * presses Settle, returning the village founded there or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class TurnTests
{
    static VillageController Settle(Game game, Settler settler, Tile on)
    {
        Vector2Int pos = Pos(game, settler);
        Paint(game, on, pos, 0);
        game.Click(pos.x, pos.y);
        game.Press("Settle");
        // as gives null when no VillageController stands there, for example while a permission
        // question is still open.
        return game.manager.GetInteractable(pos) as VillageController;
    }

    [Fact]
    public void NextTurnHandsTheTurnToTheNextPlayerAndGivesMovesBack()
    {
        Game game = Start();
        Settler settler = SettlerOf(game, 0);
        Vector2Int from = Pos(game, settler);
        game.Click(from.x, from.y);
        // Moving to the first highlighted tile spends at least one move.
        game.Click(Highlights(game)[0].x, Highlights(game)[0].y);
        Assert.True(settler.moves > 0);

        game.Press("Next Turn");
        // After player 0 ends its turn, player 1 plays and player 0 loses its focus; the turn
        // count stays at 1 until both players have played.
        Assert.Same(PlayerOf(game, 1), game.manager.currentPlayer);
        Assert.Null(PlayerOf(game, 0).focus);
        Assert.Contains("labels: Turn 1 / 30\n", game.Screen());
        game.Press("Next Turn");
        Assert.Same(PlayerOf(game, 0), game.manager.currentPlayer);
        Assert.Contains("labels: Turn 2 / 30\n", game.Screen());
        // moves counts moves spent, so 0 means the settler has its full set back.
        Assert.Equal(0, settler.moves);
    }

    [Fact]
    public void SettlingFoundsAVillageAndAsksFirstOnAResource()
    {
        Game game = Start();
        Settler settler = SettlerOf(game, 0);
        Vector2Int pos = Pos(game, settler);
        VillageController village = Settle(game, settler, game.grass);
        // Compared with == rather than Assert.Null, so UnityEngine.Object equality decides whether
        // the settled settler is gone.
        Assert.True(settler == null);
        Assert.Same(game.ground, game.map.getTile(pos));
        Assert.NotNull(village);
        // Village tiles stay within the 3x3 square around the settling tile and include that tile.
        Assert.All(village.tiles, t => Assert.True(Math.Abs(t.x - pos.x) <= 1 && Math.Abs(t.y - pos.y) <= 1));
        Assert.Contains(pos, village.tiles);
        Assert.Contains(game.map.worldCanvas.transform.Cast<Transform>(), t => t.name.StartsWith("Village Border"));
        game.Click(pos.x, pos.y);
        Assert.Contains("Turn 1 / 30 | 1 Citizen | 1 Production Coin | 1 Coin per Turn\n", game.Screen());

        game.Press("Next Turn");
        Assert.Empty(Highlights(game)); // none left by the settler that settled
        Settler theirs = SettlerOf(game, 1);
        Vector2Int there = Pos(game, theirs);
        // On forest, Settle asks first, so no village exists yet and the helper returns null.
        Assert.Null(Settle(game, theirs, game.forest));
        Assert.Contains("labels: Turn 1 / 30 | This action will remove Forest from this tile.\n", game.Screen());
        game.Press("No");
        Assert.False(game.ui.AskPermissionMenu.gameObject.activeSelf);
        Assert.Same(game.forest, game.map.getTile(there));
        // Settling again asks again; Yes removes the forest and founds player 1's village on
        // ground.
        Assert.Null(Settle(game, theirs, game.forest));
        game.Press("Yes");
        Assert.True(theirs == null);
        Assert.Same(game.ground, game.map.getTile(there));
        Assert.Same(PlayerOf(game, 1), game.manager.GetInteractable(there).player);
    }

    [Fact]
    public void VillagesEarnTheirProductionAtEachTurnStart()
    {
        Game game = Start();
        VillageController village = Settle(game, SettlerOf(game, 0), game.grass);
        game.Press("Next Turn");
        game.Click(Pos(game, village).x, Pos(game, village).y);
        // One Next Turn after settling, the village holds 2 coins: 1 from settling plus 1 for the
        // turn.
        Assert.Contains("| 1 Citizen | 2 Production Coins | 1 Coin per Turn\n", game.Screen());
    }

    [Fact]
    public void AVillageSpawnsASettlerWithNoMovesLeftUnlessAUnitStandsThere()
    {
        Game game = Start();
        VillageController village = Settle(game, SettlerOf(game, 0), game.grass);
        Vector2Int pos = Pos(game, village);
        game.Click(pos.x, pos.y);
        game.Press("BuildBtn");
        game.Press("Settler");
        game.Press("Settler");
        Settler settler = Assert.IsType<Settler>(game.manager.GetUnit(pos));
        // The count of 2 is the village and one settler: the second Settler press adds no unit
        // while one stands on the village.
        Assert.Equal(2, PlayerOf(game, 0).Interactables.Count);
        // A spawned settler starts with moves equal to movesPerTurn, that is, none left this turn.
        Assert.Equal(settler.movesPerTurn, settler.moves);

        // selected on its village, it can't settle this turn
        game.Click(pos.x, pos.y);
        Assert.Same(settler, game.manager.currentPlayer.focus);
        Assert.Empty(Highlights(game));
        game.Press("Settle");
        // With no moves left it shows no highlights, and Settle neither founds a village (the
        // settler still exists) nor asks permission.
        Assert.True(settler != null);
        Assert.False(game.ui.AskPermissionMenu.gameObject.activeSelf);
    }

    [Fact]
    public void TheMapIsFilledWithBordersAtBiomEdgesAndAdvancedTilesApartUnlessItIsTooSmall()
    {
        // Seed 3 on a 30x20 map.
        var game = new Game(3, 30, 20);
        game.Frames();
        var hills = new List<Vector2Int>();
        for (int x = 0; x < 30; x++)
            for (int y = 0; y < 20; y++)
            {
                var pos = new Vector2Int(x, y);
                Biom biom = game.map.getBiom(pos);
                bool edge = false;
                // The 3x3 neighbourhood is clipped at the map's edges; any neighbour in another
                // biome makes pos an edge tile, and an edge tile must hold its biome's border tile
                // when the biome has one.
                for (int i = Math.Max(x - 1, 0); i <= Math.Min(x + 1, 29); i++)
                    for (int j = Math.Max(y - 1, 0); j <= Math.Min(y + 1, 19); j++)
                        edge |= game.map.getBiom(new Vector2Int(i, j)) != biom;
                if (edge && biom.borderTile != null) Assert.Same(biom.borderTile, game.map.getTile(pos));
                if (game.map.getTile(pos) == game.hills) hills.Add(pos);
            }
        Assert.True(hills.Count > 1);
        // Every pair of distinct hills tiles lies at least hills.distance apart.
        Assert.All(hills, a => Assert.All(hills.Where(b => b != a), b => Assert.True(Vector2Int.Distance(a, b) >= game.hills.distance)));

        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        // A 2x2 map cannot fit the bioms, and the message is expected on Console.Error; the writer
        // is captured and then restored in finally even if the constructor throws.
        try { new Game(1, 2, 2); }
        finally { Console.SetError(error); }
        Assert.Contains("The size of the map is to small to fit the amount of bioms!", log.ToString());
    }
}
