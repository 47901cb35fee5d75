/*
 * Checks how the plug-in writes and reads each player's karma in the save-state string. Tests
 * build a Cycle from a Cycle.Save string, end the session or die, then parse the progression's
 * stored save with Cycle.Records, whose id -1 record holds the shared karma, and Cycle.Death. Next
 * loads the following cycle from that string on the same progression, so loading is checked too.
 */
using System.Linq;
using Xunit;

namespace Individual_Karma.Tests;

public class SaveTests : PluginTests
{
    [Fact]
    public void SurvivedCycleSavesEachPlayersKarmaAndTheirAverage()
    {
        // Player 0 survives and rises from 3 to 4; player 1 dies and drops from 4 to 3.
        Cycle cycle = new(2, Cycle.Save(5, 3, (3, false, 0), (4, false, 0)));
        cycle.players[1].Die();
        cycle.saveState.SessionEnded(cycle.game, true, false);
        // A later save in the same session does not count the cycle again.
        cycle.progression.SaveToDisk(false, false, true);

        string saved = cycle.Saved;
        Assert.Single(saved.Split("<svA>"), s => s.StartsWith("KARMADATA"));
        Assert.Equal(new[] { "-1:4", "0:4", "1:3" }, Cycle.Records(saved).Select(r => r[0] + ":" + r[1]));
        // After player 0's id and karma come the ring flag, starved cycles and a null karma-flower
        // position.
        Assert.Equal(new[] { "False", "0", "null" }, Cycle.Records(saved)[1].Skip(2));
        // (4 + 3) / 2 rounds to the even 4.
        Assert.Equal("4", Cycle.Death(saved, "KARMA"));
    }

    [Fact]
    public void DeathSavesNewKarmaIntoTheStoredProgressionLine()
    {
        // Both survive, giving 3 and 5, whose average 4 becomes the saved shared karma.
        Cycle first = new(2, Cycle.Save(9, 2, (2, false, 0), (4, false, 0)));
        first.saveState.SessionEnded(first.game, true, false);
        Assert.Equal("4", Cycle.Death(first.Saved, "KARMA"));

        Cycle second = first.Next(2);
        second.players.ForEach(p => p.Die());
        // The death screen saves too: both players drop by one to 2 and 4, and (2 + 4) / 2 gives a
        // shared 3.
        second.game.GoToDeathScreen();

        Assert.Equal(ProcessManager.ProcessID.DeathScreen, second.manager.upcomingProcess);
        string saved = second.Saved;
        Assert.Equal(new[] { "-1:3", "0:2", "1:4" }, Cycle.Records(saved).Select(r => r[0] + ":" + r[1]));
        Assert.Equal("3", Cycle.Death(saved, "KARMA"));
        Assert.Equal("0", Cycle.Death(saved, "REINFORCEDKARMA"));
    }

    [Fact]
    public void NextCycleLoadsEachPlayerAndDefaultsThoseWithoutData()
    {
        // Player 0 survives to 4 and keeps its starved count 1; player 1 survives to 6 and keeps
        // its ring.
        Cycle first = new(2, Cycle.Save(7, 3, (3, false, 1), (5, true, 0)));
        first.Data(1).karmaFlowerPos = new WorldCoordinate(11, 4, 2, -1);
        first.saveState.SessionEnded(first.game, true, false);

        Cycle second = first.Next(3);
        Assert.Equal((4, false, 1), (second.Data(0).karma, second.Data(0).reinforcedKarma, second.Data(0).starvedCycles));
        Assert.Equal((6, true, 0), (second.Data(1).karma, second.Data(1).reinforcedKarma, second.Data(1).starvedCycles));
        Assert.Equal("11.4.2.-1", second.Data(1).karmaFlowerPos.Value.SaveToString());
        // A third player with no record starts at 0 with hadData false, while the shared karma is
        // (4 + 6) / 2 = 5.
        Assert.Equal((0, false), (second.Data(2).karma, second.Data(2).hadData));
        Assert.Equal(5, second.saveState.deathPersistentSaveData.karma);
        Assert.DoesNotContain(second.saveState.unrecognizedSaveStrings, s => s.Contains("KARMADATA"));
        second.saveState.SessionEnded(second.game, true, false);
        // The shared record plus one for each of the three players.
        Assert.Equal(4, Cycle.Records(second.Saved).Count);

        second.progression.rainWorld.safariMode = true;
        Cycle safari = new(2, second.Saved, SlugcatStats.Name.Red, second.progression);
        // In safari mode the records are not loaded, so both players get the Hunter's start of 2
        // with hadData false.
        Assert.All(new[] { 0, 1 }, i => Assert.Equal((2, false), (safari.Data(i).karma, safari.Data(i).hadData)));
    }

    [Fact]
    public void KarmaRulesAtTheEndOfACycle()
    {
        // Reinforced death, death after two starved cycles, death at 0, survival at the cap.
        Cycle cycle = new(4, Cycle.Save(7, 4, (4, true, 0), (5, false, 2), (0, false, 0), (7, false, 0)));
        cycle.players.Take(3).ToList().ForEach(p => p.Die());
        cycle.saveState.SessionEnded(cycle.game, true, false);

        // The ring death keeps 4, the death after two starved cycles falls from 5 to 2, 0 stays 0
        // and the survivor at cap 7 stays 7.
        Assert.Equal(new[] { 4, 2, 0, 7 }, Enumerable.Range(0, 4).Select(i => cycle.Data(i).karma));
        // Every ring is gone, including the one just used.
        Assert.All(Enumerable.Range(0, 4), i => Assert.False(cycle.Data(i).reinforcedKarma));
        Assert.Equal(0, cycle.Data(1).starvedCycles);
        // (4 + 2 + 0 + 7) / 4 = 3.25.
        Assert.Equal(3, cycle.saveState.deathPersistentSaveData.karma);
    }

    [Fact]
    public void WithoutCoopTheSavesKarmaIsEveryPlayersStart()
    {
        // With co-op off, the single mini ladder and the shared ladder both show the saved shared
        // karma 3 rather than the player's 1.
        ModManager.CoopAvailable = false;
        Cycle cycle = new(1, Cycle.Save(5, 3, (1, false, 0)));
        cycle.saveState.SessionEnded(cycle.game, true, false);
        Menu.KarmaLadderScreen screen = new(cycle.manager, ProcessManager.ProcessID.SleepScreen);
        cycle.game.CommunicateWithUpcomingProcess(screen);

        Assert.Equal((3, 3), (screen.karmaLadder.displayKarma.x, screen.karmaLadder.subObjects.OfType<MiniKarmaLadder>().Single().karma.x));
        // The shared karma 3 then rises to 4 for the survived cycle.
        Assert.Equal("4", Cycle.Death(cycle.Saved, "KARMA"));
        Assert.Single(cycle.Saved.Split("<svA>"), s => s.StartsWith("KARMADATA"));
    }

    [Fact]
    public void NewSaveStateAfterTheHunterStartsAtZero()
    {
        Cycle hunter = new(2, "", SlugcatStats.Name.Red);
        // An empty save for the Hunter gives player 1 karma 2.
        Assert.Equal(2, hunter.Data(1).karma);

        Cycle other = new(2, "", SlugcatStats.Name.Yellow);
        Assert.Equal(new[] { 0, 0 }, new[] { other.Data(0).karma, other.Data(1).karma });
        Assert.Equal(0, other.saveState.deathPersistentSaveData.karma);
    }
}
