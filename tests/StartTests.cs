/*
 * Checks the starting scene: the turn label, exactly one Settler per player on a standable tile,
 * and a biome on every tile after the first Build and again after a second one.
 */
using UnityEngine;
using Xunit;
using static Play;

public class StartTests
{
    [Fact]
    public void TheSceneStartsAtTurnOneWithAMapOfBiomsAndOneSettlerAPlayer()
    {
        Game game = Start();

        Assert.Contains("labels: Turn 1 / 30\n", game.Screen());
        for (int i = 0; i < 2; i++)
        {
            // Assert.Single fails unless the player has exactly one interactable, and IsType then
            // requires that it be a Settler.
            Settler settler = Assert.IsType<Settler>(Assert.Single(PlayerOf(game, i).Interactables));
            Assert.True(game.map.TileStandable(Pos(game, settler)));
        }
        for (int build = 0; build < 2; build++)
        {
            if (build > 0)
            {
                Engine.Run(game.map.Build); // a second map fills as the first
                game.Frames();
            }
            for (int x = 0; x < game.map.size.x; x++)
                for (int y = 0; y < game.map.size.y; y++)
                    Assert.NotNull(game.map.getBiom(new Vector2Int(x, y)));
        }
    }
}
