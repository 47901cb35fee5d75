using System.Collections.Generic;
using System.Linq;
using Individual_Karma;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Individual_Karma.Tests;

/// <summary>
/// One story cycle through the stand-in game, with the plug-in enabled once for every test as
/// BepInEx would: a save state loaded from a string, a room with a floor, players added.
/// </summary>
public class Cycle
{
    public static readonly IndividualKarmaMain Plugin;

    public readonly ProcessManager manager = new();
    public readonly PlayerProgression progression;
    public readonly SaveState saveState;
    public readonly RainWorldGame game;
    public readonly World world;
    public readonly Room room;
    public readonly List<Player> players = new();

    // A static constructor, so the plug-in is enabled before any test's first cycle.
    static Cycle()
    {
        Plugin = new IndividualKarmaMain();
        Plugin.OnEnable();
    }

    /// <summary>Resets what the game and the other mods hold between sessions.</summary>
    public static void ResetHost()
    {
        ModManager.CoopAvailable = true;
        ModManager.MSC = false;
        ModManager.Expedition = false;
        ModManager.ActiveMods.Clear();
        Expedition.ExpeditionGame.activeUnlocks.Clear();
        Expedition.ExpeditionGame.runData = null;
        new RainWorld().OnModsInit();
    }

    public Cycle(int playerCount, string save = "", SlugcatStats.Name name = null, PlayerProgression progression = null)
    {
        this.progression = progression ?? new PlayerProgression(RWCustom.Custom.rainWorld);
        saveState = new SaveState(name ?? SlugcatStats.Name.White, this.progression);
        game = new RainWorldGame(manager, saveState);
        saveState.LoadGame(save, game);
        world = new World(game, 10, 2);
        room = new Room(game, world.abstractRooms[0], 30, 10);
        for (int x = 0; x < 30; x++)
        {
            room.Tiles[x, 0].Solid = true;
        }
        for (int i = 0; i < playerCount; i++)
        {
            Vector2 pos = new(50f + 100f * i, 30f);
            AbstractCreature abstractPlayer = new(world, room.GetWorldCoordinate(pos), new PlayerState(i));
            players.Add(new Player(abstractPlayer, room, pos, name ?? SlugcatStats.Name.White));
            game.session.AddPlayer(abstractPlayer);
        }
    }

    public PlayerData Data(int player) => Plugin.playerdata[player];

    /// <summary>The save-state string stored in the progression.</summary>
    public string Saved => progression.GetProgLinesFromMemory().Single(l => l.StartsWith("SAVE STATE<progDivB>")).Substring(20);

    public Cycle Next(int playerCount) => new(playerCount, Saved, saveState.saveStateNumber, progression);

    /// <summary>A save-state string with the given cap and shared karma and one KARMADATA record a player.</summary>
    public static string Save(int cap, int average, params (int karma, bool reinforced, int starved)[] players) =>
        $"DEATHPERSISTENTSAVEDATA<svB>REINFORCEDKARMA<dpB>0<dpA>KARMA<dpB>{average}<dpA>KARMACAP<dpB>{cap}<dpA><svA>KARMADATA<svB>-1<kdB>{average}<kdB>False<kdB>0<kdB>null"
        + string.Concat(players.Select((p, i) => $"<kdA>{i}<kdB>{p.karma}<kdB>{p.reinforced}<kdB>{p.starved}<kdB>null")) + "<svA>";

    /// <summary>The KARMADATA records of a save-state string, each split into its fields.</summary>
    public static List<string[]> Records(string saved) =>
        saved.Split("<svA>").Where(s => s.StartsWith("KARMADATA<svB>")).Single().Substring(14).Split("<kdA>").Select(r => r.Split("<kdB>")).ToList();

    /// <summary>One entry of the death-persistent data in a save-state string.</summary>
    public static string Death(string saved, string key) =>
        saved.Split("<dpA>").Select(e => e.Split("<dpB>")).Single(e => e[0] == key || e[0].EndsWith("<svB>" + key))[1];
}

public abstract class PluginTests
{
    protected static IndividualKarmaMain Plugin => Cycle.Plugin;

    protected PluginTests()
    {
        Cycle.ResetHost();
    }
}
