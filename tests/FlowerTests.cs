/*
 * Drives the karma flower and the co-op arrows through the plug-in's hooks. Arrows gives every
 * player of a cycle a JollyPlayerSpecificHud on the test's hud and its second container. Each test
 * then feeds in bites, arrow updates, player updates, deaths or region loads, and reads the result
 * from the arrows' GetData, the per-player data, the save records or the world. The tests cover
 * the karma symbol and ring, reinforcement after eating, the flower grown after a reinforced
 * death, the ground that flower needs, and the Expedition blink at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HUD;
using JollyCoop.JollyHUD;
using UnityEngine;
using Xunit;

namespace Individual_Karma.Tests;

public class FlowerTests : PluginTests
{
    /// <summary>
    /// xUnit makes a new instance of the test class for each test, so every test starts with its
    /// own hud and an empty fadeCircles list.
    /// </summary>
    private readonly HUD.HUD hud = new();

    /// <summary>
    /// Each call builds new huds and arrows, so every test calls it once and keeps the list it
    /// reads data from.
    /// </summary>
    private List<JollyPlayerSpecificHud.JollyPlayerArrow> Arrows(Cycle cycle) =>
        cycle.players.Select(p => new JollyPlayerSpecificHud(hud, hud.fContainers[1], p.abstractCreature).playerArrow).ToList();

    private static void Eat(KarmaFlower flower, Player player)
    {
        Creature.Grasp grasp = new(player, flower);
        // The flower starts with 4 bites. The first three leave 3, 2 and 1 with the flower still
        // present; the fourth destroys it, and Release empties grabbedBy.
        for (int bite = 1; bite < 4; bite++)
        {
            flower.BitByPlayer(grasp, false);
            Assert.Equal((4 - bite, false), (flower.bites, flower.slatedForDeletion));
        }
        flower.BitByPlayer(grasp, false);
        Assert.True(flower.slatedForDeletion);
        Assert.Empty(flower.grabbedBy);
    }

    [Fact]
    public void KarmaSymbolAndRingFollowEachArrow()
    {
        Cycle cycle = new(2, Cycle.Save(7, 3, (3, false, 0), (5, true, 0)));
        List<JollyPlayerSpecificHud.JollyPlayerArrow> arrows = Arrows(cycle);
        PlayerArrowExtention.ArrowData data = arrows[1].GetData();
        // KarmaSymbolSprite joins smallKarma, x, a dash and y. The second arrow's symbol is
        // therefore for the pair (5, 7), carrying that player's own karma of 5 rather than the
        // first player's 3.
        Assert.Equal("smallKarma5-7", data.PlayerKarma.element.name);
        Assert.Same(hud.fContainers[1], data.PlayerKarma.container);
        Assert.Same(hud.fContainers[1], data.PlayerRing.container);

        cycle.players[1].bodyChunks[0].pos = new Vector2(300f, 100f);
        // Each Update moves the arrow's alpha a tenth of the way to 1. After 60 rounds it is 1 -
        // 0.9^60, about 0.998, when positions and alphas are read.
        for (int frame = 0; frame < 60; frame++)
        {
            arrows.ForEach(a => a.Update());
            arrows.ForEach(a => a.Draw(1f));
        }
        Assert.Equal((300.01f, 200f), (data.PlayerKarma.x, data.PlayerKarma.y));
        Assert.Equal((300.01f, 200f), (data.PlayerRing.x, data.PlayerRing.y));
        Assert.True(data.PlayerKarma.alpha > 0.5f && data.PlayerRing.alpha > 0.5f);
        // Only the second player's save entry has true in its second place, and the first player's
        // ring stays at alpha 0.
        Assert.Equal(0f, arrows[0].GetData().PlayerRing.alpha);

        // After ClearSprites, both sprites leave the container, and a later reinforcement
        // animation for that player does not start.
        arrows[1].ClearSprites();
        Assert.DoesNotContain(data.PlayerKarma, hud.fContainers[1].children);
        Assert.DoesNotContain(data.PlayerRing, hud.fContainers[1].children);
        Cycle.Plugin.graphics.AnimateKarmaReinforcement(1);
        Assert.Equal(-1, data.reinforceAnimation);
    }

    [Fact]
    public void EatingAFlowerReinforcesTheEaterWhenTheAnimationEnds()
    {
        Cycle cycle = new(2);
        List<JollyPlayerSpecificHud.JollyPlayerArrow> arrows = Arrows(cycle);
        Eat(new KarmaFlower(cycle.room, new Vector2(50f, 30f)), cycle.players[0]);
        // The eater's animation starts at 0, while the other player's stays at -1.
        Assert.Equal((0, -1), (arrows[0].GetData().reinforceAnimation, arrows[1].GetData().reinforceAnimation));

        // reinforcedKarma is false before each of the 135 updates and true after the loop, so the
        // reinforcement lands on update 135 and adds two fade circles.
        for (int update = 1; update <= 135; update++)
        {
            Assert.False(cycle.Data(0).reinforcedKarma);
            arrows.ForEach(a => a.Update());
        }
        Assert.True(cycle.Data(0).reinforcedKarma && cycle.Data(0).wasReinforced);
        Assert.False(cycle.Data(1).reinforcedKarma);
        Assert.Equal(2, hud.fadeCircles.Count);

        // A second flower eaten while already reinforced starts no animation.
        Eat(new KarmaFlower(cycle.room, new Vector2(50f, 30f)), cycle.players[0]);
        Assert.Equal(-1, arrows[0].GetData().reinforceAnimation);
    }

    [Fact]
    public void ReinforcedDeathGrowsAFlowerInTheNextCycle()
    {
        // Only the first player is reinforced. Its Update before dying records the grow spot, and
        // the session end saves it.
        Cycle cycle = new(2, Cycle.Save(7, 3, (3, true, 0), (3, false, 0)));
        cycle.players[0].Update(false);
        cycle.players[0].Die();
        cycle.saveState.SessionEnded(cycle.game, true, false);
        // The spot is saved in SaveToString form: room 10, tile (2, 1), abstract node -1.
        Assert.Equal("10.2.1.-1", Cycle.Records(cycle.Saved)[1][4]);

        Cycle next = cycle.Next(2);
        // Alive in a shelter of another region first: the spot waits for its own region.
        World elsewhere = new(next.game, 20, 1);
        Room shelter = new(next.game, elsewhere.abstractRooms[0], 30, 10);
        new Player(new AbstractCreature(elsewhere, shelter.GetWorldCoordinate(new Vector2(50f, 30f)), new PlayerState(0)), shelter, new Vector2(50f, 30f), SlugcatStats.Name.White).Update(false);
        RegionState region = new(next.world);
        region.AdaptWorldToRegionState();
        // The second call must not add a second flower.
        region.AdaptWorldToRegionState();
        AbstractPhysicalObject flower = Assert.IsType<AbstractConsumable>(Assert.Single(next.world.abstractRooms[0].entities));
        Assert.Equal(AbstractPhysicalObject.AbstractObjectType.KarmaFlower, flower.type);
        Assert.Equal("10.2.1.-1", flower.pos.SaveToString());

        Map map = new(hud, new Map.MapData());
        Map.FlowerMarker marker = Assert.IsType<Map.FlowerMarker>(Assert.Single(map.mapObjects));
        // The marker sits at the tile's corner: tile (2, 1) times 20 units gives (40, 20) in room
        // 10.
        Assert.Equal((10, 40f, 20f), (marker.room, marker.inRoomPos.x, marker.inRoomPos.y));
    }

    [Fact]
    public void FlowerSpotIsKeptOnlyOnSafeGround()
    {
        Cycle cycle = new(2, Cycle.Save(7, 3, (3, true, 0), (3, false, 0)));
        Player player = cycle.players[0];
        Room room = cycle.room;
        // Passing true makes the standing tile (2, 1) unsafe in one way, and passing false undoes
        // it. The ways are: no solid floor at (2, 0), solid ground at (2, 1) or at (2, 2) above
        // it, deep water, worm grass, a narrow space, or a shelter room.
        Action<bool>[] unsafeSpots =
        [
            v => room.Tiles[2, 0].Solid = !v,
            v => room.Tiles[2, 1].Solid = v,
            v => room.Tiles[2, 2].Solid = v,
            v => room.Tiles[2, 1].DeepWater = v,
            v => room.Tiles[2, 1].wormGrass = v,
            v => room.Tiles[2, 1].narrowSpace = v,
            v => room.abstractRoom.shelter = v,
        ];
        foreach (Action<bool> makeUnsafe in unsafeSpots)
        {
            makeUnsafe(true);
            player.Update(false);
            Assert.Null(player.karmaFlowerGrowPos);
            makeUnsafe(false);
        }

        // The unreinforced second player gets no spot of its own. Once it dies, the first player's
        // next Update records the spot, and the second player then holds the same value.
        cycle.players[1].Update(false);
        Assert.Null(cycle.players[1].karmaFlowerGrowPos);
        cycle.players[1].Die();
        player.Update(false);
        Assert.Equal("10.2.1.-1", player.karmaFlowerGrowPos.Value.SaveToString());
        Assert.Equal(player.karmaFlowerGrowPos, cycle.players[1].karmaFlowerGrowPos);
    }

    [Fact]
    public void ExpeditionPlayerAtZeroBlinksRed()
    {
        RWCustom.Custom.rainWorld.ExpeditionMode = true;
        Cycle cycle = new(2, Cycle.Save(7, 1, (0, false, 0), (2, false, 0)));
        List<JollyPlayerSpecificHud.JollyPlayerArrow> arrows = Arrows(cycle);
        List<Color> colors = new();
        for (int update = 0; update < 200; update++)
        {
            arrows.ForEach(a => a.Update());
            colors.Add(arrows[0].GetData().PlayerKarma.color);
            Assert.Equal(Color.white, arrows[1].GetData().PlayerKarma.color);
        }
        // In Expedition mode, the first player at karma 0 must first turn (1, 0.25, 0.25) between
        // updates 70 and 80 and later return to white. The second player, at 2, stays white
        // throughout.
        int red = colors.FindIndex(c => (c.r, c.g, c.b) == (1f, 0.25f, 0.25f));
        Assert.InRange(red, 70, 80);
        Assert.Contains(Color.white, colors.Skip(red));
    }
}
