/*
 * Plays through the menus by pressing named buttons and keys and checks what they do. The tests
 * cover building a tile modification from a village, researching technologies, pausing and
 * exiting, and the frame-by-frame animations of tiles, signs, buttons, units, water and depth of
 * field. Each test reads state back from the Game's manager, its UI objects and its screen text,
 * stepping frames with Engine.Frame or game.Frames where timing matters.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class MenuTests
{
    [Fact]
    public void AVillageBuildsAnAffordableModificationOnItsResourceTile()
    {
        Game game = Start();
        // Both modifications cost 3. Each Next Turn adds a coin to the village's 1 from settling,
        // so after the two presses below it holds exactly 3.
        game.mill.productionCost = game.hills.productionCost = 3;
        game.forest.modifications = new[] { game.mill, game.hills };
        Settler settler = SettlerOf(game, 0);
        // The forest is the straight neighbour towards the map's inside, so it lies within the
        // village's 3x3 tiles.
        Vector2Int pos = Pos(game, settler), forest = pos + new Vector2Int(pos.x > 0 ? -1 : 1, 0);
        Paint(game, game.grass, pos, 0);
        Paint(game, game.forest, forest, 0);
        game.Click(pos.x, pos.y);
        game.Press("Settle");
        var village = (VillageController)game.manager.GetInteractable(pos);
        Transform Tile() => game.map.tiles[forest.x, forest.y].transform;

        game.Press("Next Turn");
        game.Press("Next Turn");
        Assert.NotNull(Tile().Find("InfoSign(Clone)")); // the village earned its third coin before its tiles looked
        game.Click(forest.x, forest.y);
        // Both modifications are offered as buttons, because 3 coins afford both costs of 3.
        Assert.Contains(", Modification(Clone), Modification(Clone)\n", game.Screen());
        // With the tile menu open, Cancel closes it instead of pausing.
        game.Key("Cancel");
        Assert.False(game.ui.pauseMenu.activeSelf);
        game.Click(pos.x, pos.y);
        Assert.False(game.ui.RecourceUI.activeSelf);
        game.Press("Next Turn");
        game.Click(forest.x, forest.y);
        // In player 1's turn, player 0's village tile offers no modifications.
        Assert.DoesNotContain("Modification(Clone)", game.Screen()); // not in the other player's turn
        game.Press("Next Turn");
        Assert.False(game.ui.RecourceUI.activeSelf);

        game.Click(forest.x, forest.y);
        game.Press("Modification(Clone)");
        // Pressing the modification asks to confirm with its name and cost, and No leaves the
        // forest unchanged.
        Assert.Contains("| Build a Lumber Mill for 3 Production Coins?\n", game.Screen());
        game.Press("No");
        Assert.Same(game.forest, game.map.getTile(forest));
        game.Press("Modification(Clone)");
        game.Press("Yes");
        Assert.Same(game.mill, game.map.getTile(forest));
        // After the build, focus stays on the rebuilt tile's handler.
        Assert.Same(Tile().GetComponent<TileHandler>(), game.manager.currentPlayer.focus);
        game.Click(pos.x, pos.y);
        // 1 coin at settling plus 1 for each of the four Next Turn presses makes 5; the 3 spent
        // leave 2.
        Assert.Contains("| 1 Citizen | 2 Production Coins |", game.Screen());
    }

    [Fact]
    public void ResearchGivesTheCurrentPlayerTheTechnologyOfTheNodePressed()
    {
        Game game = Start();
        game.Press("Research");
        Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Arrow(Clone)"));
        game.Press("Agriculture");
        // Pressing the None node marks nothing, and Mining, never pressed, also stays
        // unresearched.
        game.Press("None");
        Assert.True(game.manager.currentPlayer.IsResearched(Technologies.Agriculture));
        Assert.False(game.manager.currentPlayer.IsResearched(Technologies.None));
        Assert.False(game.manager.currentPlayer.IsResearched(Technologies.Mining));

        // Cancel with the research menu open closes it and does not open the pause menu.
        game.Key("Cancel");
        Assert.False(game.ui.ResearchMenu.gameObject.activeSelf);
        Assert.False(game.ui.pauseMenu.activeSelf);
    }

    [Fact]
    public void CancelPausesOnlyWhileNoMenuIsOpenAndExitQuits()
    {
        Game game = Start();
        game.Key("Cancel");
        game.Key("Cancel");
        Assert.True(game.ui.pauseMenu.activeSelf);
        game.Press("Continue");
        Assert.False(game.ui.pauseMenu.activeSelf);

        Vector2Int pos = Pos(game, SettlerOf(game, 0));
        Paint(game, game.forest, pos, 0);
        game.Click(pos.x, pos.y);
        game.Press("Settle");
        // While the forest permission question is open, Cancel does not pause, and No then answers
        // the question.
        game.Key("Cancel");
        Assert.False(game.ui.pauseMenu.activeSelf);
        game.Press("No");

        bool quit = false;
        Action quitting = () => quit = true;
        // The handler records that Exit raises Application.quitting; it is removed before the
        // assert so that later tests run without it.
        Application.quitting += quitting;
        game.Key("Cancel");
        game.Press("Exit");
        Application.quitting -= quitting;
        Assert.True(quit);
    }

    [Fact]
    public void UnitsSlideAndTurnTilesBounceSignsBobButtonsPulseWaterWavesAndDepthOfFieldFollowsTheCamera()
    {
        Game game = Start();
        Settler settler = SettlerOf(game, 0);
        Vector2Int from = Pos(game, settler), to = from + new Vector2Int(from.x > 0 ? -1 : 1, 0);
        Paint(game, game.grass, from, 1);
        // The settler's own tile becomes forest while the rest of the 3x3 square stays grass, so
        // to is plain grass.
        Paint(game, game.forest, from, 0);
        Transform tile = game.map.tiles[to.x, to.y].transform;
        tile.GetComponent<TileHandler>().SpawnInfoSign();
        // The click goes through Input at the tile's screen point, and only one frame runs, so the
        // tile is caught off y 0 mid-bounce; game.Frames then brings it back to 0.
        Input.Click(Camera.main.WorldToScreenPoint(game.manager.ToVector3(to)));
        Engine.Frame();
        Assert.NotEqual(0, tile.position.y);
        game.Frames();
        Assert.Equal(0, tile.position.y);
        Transform icon = tile.Find("InfoSign(Clone)").GetChild(0);
        // The sign's icon stays above -0.1 while bobbing and has turned about y.
        Assert.True(icon.localPosition.y > -.1f && icon.eulerAngles.y > 0);

        game.Click(from.x, from.y);
        Button settle = Object.FindObjectsOfType<Button>().Single(b => b.name == "Settle");
        Vector3 scale = settle.transform.localScale;
        Input.Click(Camera.main.WorldToScreenPoint(game.manager.ToVector3(to)));
        settle.onClick.Invoke(); // on the forest it asks first
        // Two frames after the move click, the Settle button is still scaled down and the settler
        // is strictly between from and to in x.
        Engine.Frame();
        Engine.Frame();
        Assert.True(settle.transform.localScale.x < scale.x);
        Assert.InRange(settler.transform.position.x, Math.Min(from.x, to.x) + .01f, Math.Max(from.x, to.x) - .01f);
        game.Frames();
        Assert.True(settle.transform.localScale == scale);
        // The mesh faces 180 degrees when the unit moves towards larger x and 0 otherwise,
        // compared to 2 decimal places.
        Assert.Equal(to.x > from.x ? 180 : 0, settler.mesh.transform.eulerAngles.y, 2);
        // The 12x8 map is scanned row by row, with (i % 12, i / 12) for i below 96, for its first
        // water tile; that tile's mesh must have a vertex off y 0.
        Vector2Int water = Enumerable.Range(0, 96).Select(i => new Vector2Int(i % 12, i / 12)).First(p => game.map.getTile(p) == game.water);
        Assert.Contains(game.map.tiles[water.x, water.y].transform.GetChild(0).GetComponent<MeshFilter>().mesh.vertices, v => v.y != 0);
        Assert.True(Object.FindObjectsOfType<Volume>()[0].profile.TryGet(out DepthOfField depth));
        // The focus distance is expected to be 1.4 times the camera's height.
        Assert.Equal(Camera.main.transform.position.y * 1.4f, depth.focusDistance.value);
    }
}
