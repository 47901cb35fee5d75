/*
 * Checks the sleep screen's karma ladders. Each test builds a Cycle, kills some players, ends the
 * session and hands the game to a new KarmaLadderScreen, then inspects the MiniKarmaLadder objects
 * attached to the main ladder. RunFrames steps the ladder until the shared ladder starts
 * animating, running a check before each step, so callbacks see every frame up to that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Menu;
using Xunit;

namespace Individual_Karma.Tests;

public class LadderTests : PluginTests
{
    /// <summary>
    /// Deaths come before SessionEnded, and the screen is built only afterwards, so it receives the
    /// state the session end left behind.
    /// </summary>
    private static KarmaLadderScreen EndCycle(Cycle cycle, params int[] dying)
    {
        foreach (int i in dying)
        {
            cycle.players[i].Die();
        }
        cycle.saveState.SessionEnded(cycle.game, true, false);
        KarmaLadderScreen screen = new(cycle.manager, ProcessManager.ProcessID.SleepScreen);
        cycle.game.CommunicateWithUpcomingProcess(screen);
        return screen;
    }

    /// <summary>
    /// Kept in subObjects order; the tests index the result by player number.
    /// </summary>
    private static List<MiniKarmaLadder> Minis(KarmaLadderScreen screen) => screen.karmaLadder.subObjects.OfType<MiniKarmaLadder>().ToList();

    /// <summary>How far a mini ladder's symbol for that karma is from the ladder's centre.</summary>
    private static float Offset(MiniKarmaLadder mini, int karma) => Math.Abs(mini.karmaSymbols[karma].y - mini.pos.y);

    private static void RunFrames(KarmaLadderScreen screen, Action beforeFrame)
    {
        // The 3000-frame cap turns a ladder that never starts into a failed assert instead of an
        // endless loop.
        for (int frame = 0; frame < 3000 && !screen.karmaLadder.startedAnimating; frame++)
        {
            beforeFrame();
            screen.karmaLadder.Update();
            screen.karmaLadder.GrafUpdate(0.5f);
        }
        Assert.True(screen.karmaLadder.startedAnimating);
    }

    [Fact]
    public void EachPlayersLadderPlaysInTurnThenTheSharedOne()
    {
        // The Hunter: player 0 has data and the ring, player 1 starts at the start karma 2.
        Cycle cycle = new(2, Cycle.Save(7, 1, (2, true, 0)), SlugcatStats.Name.Red);
        KarmaLadderScreen screen = EndCycle(cycle, 0);
        List<MiniKarmaLadder> minis = Minis(screen);
        HUD.HUD hud = minis[0].hud;

        // displayKarma holds karma in x and the cap in y, so the shared ladder opens on the saved
        // shared karma 1 under cap 7.
        Assert.Equal((1, 7), (screen.karmaLadder.displayKarma.x, screen.karmaLadder.displayKarma.y));
        // Only player 0's ladder has a target at first; player 1's stays at -1 until its turn.
        Assert.Equal((2, -1), (minis[0].moveToKarma, minis[1].moveToKarma));
        Assert.Equal(2, minis[1].karma.x);
        Assert.True(minis[0].reinforcedSprite.isVisible);
        int pulsesBeforeLadder1 = -1;
        RunFrames(screen, () =>
        {
            // Records the pulse count when ladder 1 gets its target, proving ladder 0 pulsed
            // exactly once before it.
            if (pulsesBeforeLadder1 < 0 && minis[1].moveToKarma >= 0)
            {
                pulsesBeforeLadder1 = hud.fadeCircles.Count;
            }
            // Runs before each step, and the loop stops once the shared ladder starts, so a second
            // pulse may only appear in the update that starts the shared ladder.
            Assert.True(screen.karmaLadder.startedAnimating || hud.fadeCircles.Count < 2);
        });

        Assert.Equal(1, pulsesBeforeLadder1);
        Assert.Equal(2, hud.fadeCircles.Count);
        // Ladder 0 has settled exactly on symbol 2, while ladder 1 may still be up to a quarter
        // unit from symbol 3.
        Assert.Equal(0f, Offset(minis[0], 2));
        Assert.InRange(Offset(minis[1], 3), 0f, 0.25f);
        Assert.True(minis[0].fadeReinforced);
        // (2 + 3) / 2 rounds to the even 2.
        Assert.Equal(2, screen.karmaLadder.moveToKarma);
        Assert.True(screen.karmaLadder.karmaIncreasing);
    }

    [Fact]
    public void KeptKarmaNudgesAndSettlesOnTheSameSymbol()
    {
        // Death with the ring, death at 0, survival at the cap.
        Cycle cycle = new(3, Cycle.Save(5, 3, (3, true, 0), (0, false, 0), (5, false, 0)));
        KarmaLadderScreen screen = EndCycle(cycle, 0, 1);
        List<MiniKarmaLadder> minis = Minis(screen);
        // The largest distance each ladder strays from its own karma symbol over the whole run.
        float[] furthest = new float[3];
        RunFrames(screen, () =>
        {
            for (int i = 0; i < 3; i++)
            {
                furthest[i] = Math.Max(furthest[i], Offset(minis[i], minis[i].karma.x));
            }
        });

        // The ring death keeps 3, the death at 0 stays 0 and the survivor at cap 5 stays 5.
        Assert.Equal(new[] { 3, 0, 5 }, Enumerable.Range(0, 3).Select(i => cycle.Data(i).karma));
        Assert.All(minis, m => Assert.Equal(0f, Offset(m, m.karma.x)));
        // Each ladder moved 4 to 6 units away and came back to rest on the same symbol.
        Assert.All(furthest, f => Assert.InRange(f, 4f, 6f));
        // The HUD is shared between the ladders, so three circles mean one pulse per player.
        Assert.Equal(3, minis[0].hud.fadeCircles.Count);
    }

    [Fact]
    public void ExitClearsPlayersSoTheScreenStartsTheSharedLadderAndRestartCountsOnce()
    {
        Cycle cycle = new(2, Cycle.Save(9, 4, (4, true, 2), (6, false, 0)));
        // Exiting to the menu zeroes every player's data, so the next screen has no mini ladders
        // and the shared ladder starts at once.
        cycle.game.ExitToMenu();
        Assert.All(Cycle.Plugin.playerdata, d => Assert.Equal((0, false, 0), (d.karma, d.reinforcedKarma, d.starvedCycles)));

        KarmaLadderScreen screen = new(cycle.manager, ProcessManager.ProcessID.SleepScreen);
        cycle.game.CommunicateWithUpcomingProcess(screen);
        Assert.Empty(Minis(screen));
        Assert.True(screen.karmaLadder.startedAnimating);

        // A fresh game started from the sleep screen and given two players must count 2, not more.
        Cycle played = new(2);
        new KarmaLadderScreen(played.manager, ProcessManager.ProcessID.SleepScreen).StartGame();
        played.game.session.AddPlayer(played.players[0].abstractCreature);
        played.game.session.AddPlayer(played.players[1].abstractCreature);
        Assert.Equal(2, Cycle.Plugin.playercount);
    }
}
