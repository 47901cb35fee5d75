/*
 * Checks that events which move the karma cap or end a cycle reach each player's own karma: the
 * ghost and karma screens, a cap step, the mark from the SS oracle, the custom end game, an
 * Expedition death, and starvation with and without the individual food bars mod. Each test builds
 * a two-player Cycle from a save, runs one game call, and reads the result back through the
 * helpers below. The helpers turn the plug-in's cap and the per-player karma into a string or an
 * array, so one assertion covers the effect on every player.
 */
using System.Linq;
using Expedition;
using Menu;
using Xunit;

namespace Individual_Karma.Tests;

public class EventTests : PluginTests
{
    /// <summary>
    /// Looks up each player's data by that player's number, in the order of cycle.players.
    /// </summary>
    private static int[] Karma(Cycle cycle) => cycle.players.Select(p => cycle.Data(p.playerState.playerNumber).karma).ToArray();

    /// <summary>The plug-in's cap, then each player's karma.</summary>
    private static string CapAndKarma(Cycle cycle) => Cycle.Plugin.CurrentCap + ":" + string.Join(",", Karma(cycle));

    [Fact]
    public void GhostScreensMoveTheCapAndFillEveryPlayer()
    {
        // Expected strings give the cap, a colon, then both players' karma, so "6:6,6" means cap 6
        // with both players filled to it.
        Cycle cycle = new(2, Cycle.Save(4, 2, (2, false, 0), (3, false, 0)));
        new GhostEncounterScreen(cycle.manager, ProcessManager.ProcessID.GhostScreen);
        Assert.Equal("6:6,6", CapAndKarma(cycle));

        cycle = new(2, Cycle.Save(9, 4, (3, false, 0), (5, false, 0)));
        new GhostEncounterScreen(cycle.manager, ProcessManager.ProcessID.KarmaToMaxScreen);
        Assert.Equal("9:9,9", CapAndKarma(cycle));
        // A second screen on the same cycle keeps cap 9. KarmaToMinScreen then drops the cap and
        // both players to 0.
        new GhostEncounterScreen(cycle.manager, ProcessManager.ProcessID.GhostScreen);
        Assert.Equal("9:9,9", CapAndKarma(cycle));
        new GhostEncounterScreen(cycle.manager, MoreSlugcats.MoreSlugcatsEnums.ProcessID.KarmaToMinScreen);
        Assert.Equal("0:0,0", CapAndKarma(cycle));
    }

    [Fact]
    public void CapIncreaseMarkAndPassageFillEveryPlayer()
    {
        Cycle cycle = new(2, Cycle.Save(4, 1, (1, false, 0), (2, false, 0)));
        cycle.saveState.IncreaseKarmaCapOneStep();
        Assert.Equal("6:6,6", CapAndKarma(cycle));

        cycle = new(2, Cycle.Save(9, 1, (1, false, 0), (2, false, 0)));
        cycle.saveState.IncreaseKarmaCapOneStep();
        Assert.Equal("9:9,9", CapAndKarma(cycle));

        foreach (SlugcatStats.Name name in new[] { SlugcatStats.Name.White, SlugcatStats.Name.Red })
        {
            cycle = new(2, Cycle.Save(5, 1, (1, false, 0), (2, false, 0)), name);
            // inActionCounter starts at 299, so the first Update leaves the karma at 1 and 2. The
            // mark's effect shows only after the second Update.
            SSOracleBehavior behavior = new() { action = SSOracleBehavior.Action.General_GiveMark, inActionCounter = 299, oracle = new Oracle { ID = Oracle.OracleID.SS, room = cycle.room } };
            behavior.Update(false);
            Assert.Equal(new[] { 1, 2 }, Karma(cycle));
            behavior.Update(false);
            // After the mark, the expected cap is 5 for Red and 9 for White, with both players
            // filled to it.
            int cap = name == SlugcatStats.Name.Red ? 5 : 9;
            Assert.Equal($"{cap}:{cap},{cap}", CapAndKarma(cycle));
        }

        cycle = new(2, Cycle.Save(5, 1, (1, false, 0), (2, false, 0)));
        // The custom end game lifts both players, at karma 1 and 2, to 5.
        cycle.saveState.ApplyCustomEndGame(cycle.game, false);
        Assert.Equal(new[] { 5, 5 }, Karma(cycle));
    }

    [Fact]
    public void ExpeditionDeathEndsTheRunOnlyWhenEveryPlayerIsAtZero()
    {
        ModManager.Expedition = true;
        RWCustom.Custom.rainWorld.ExpeditionMode = true;
        ExpeditionData.slugcatPlayer = SlugcatStats.Name.White;
        ExpeditionGame.tempKarma = 0;
        // Every player is at 0 and tempKarma is 0. The death that ends this cycle, then the next
        // cycle's death screen, must end the run with ExpeditionGameOver, set runData and leave no
        // SAVE STATE line in memory.
        Cycle doomed = new(2, Cycle.Save(0, 0, (0, false, 0), (0, false, 0)));
        doomed.saveState.SessionEnded(doomed.game, true, false);
        doomed = doomed.Next(2);
        doomed.game.GoToDeathScreen();
        Assert.Equal(ExpeditionEnums.ProcessID.ExpeditionGameOver, doomed.manager.upcomingProcess);
        Assert.NotNull(ExpeditionGame.runData);
        Assert.DoesNotContain(doomed.progression.GetProgLinesFromMemory(), l => l.StartsWith("SAVE STATE"));

        // With one player still at 2, death leads to the normal death screen and tempKarma drops
        // from 2 to 1. Each player loses one karma, and the player at 0 stays at 0.
        ExpeditionGame.tempKarma = 2;
        Cycle cycle = new(2, Cycle.Save(5, 1, (2, false, 0), (0, false, 0)));
        cycle.game.GoToDeathScreen();
        Assert.Equal(ProcessManager.ProcessID.DeathScreen, cycle.manager.upcomingProcess);
        Assert.Equal(1, ExpeditionGame.tempKarma);
        Assert.Equal(new[] { 1, 0 }, Karma(cycle));
    }

    [Fact]
    public void FoodBarsModCountsStarvationPerPlayer()
    {
        // Without the food bars mod, starvation is shared: both players count one starved cycle,
        // and the first player loses its reinforcement.
        Cycle shared = new(2, Cycle.Save(5, 2, (2, true, 0), (2, false, 0)));
        shared.saveState.SessionEnded(shared.game, true, true);
        Assert.All(new[] { 0, 1 }, i => Assert.Equal((1, false), (shared.Data(i).starvedCycles, shared.Data(i).reinforcedKarma)));

        ModManager.ActiveMods.Add(new ModManager.Mod { id = "modauthor.individualfoodbars" });
        // Loading the mod through OnModsInit must also register the plug-in's Options under its
        // GUID.
        RWCustom.Custom.rainWorld.OnModsInit();
        Assert.IsType<Options>(MachineConnector.GetRegisteredOI(IndividualKarmaMain.GUID));
        // With the mod, the first player's food of 4 spares it: no starved cycle, and it keeps its
        // reinforcement. The second player, with 1, starves and loses its reinforcement.
        IndividualFoodBars.Main.playerFood = [4, 1, 0, 0];
        Cycle own = new(2, Cycle.Save(5, 2, (2, true, 0), (2, true, 0)));
        own.saveState.SessionEnded(own.game, true, true);
        Assert.Equal((0, true), (own.Data(0).starvedCycles, own.Data(0).reinforcedKarma));
        Assert.Equal((1, false), (own.Data(1).starvedCycles, own.Data(1).reinforcedKarma));
    }
}
