// Stand-in for the game's own assembly (global namespace): the process, session and save classes
// the plug-in hooks or calls. Saves are kept as the game's strings, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;

// The game's extensible enums: each value is one object, compared with ==.
public class ExtEnumBase
{
    /// <summary>
    /// The value string and the subclasses' register flag are dropped here, so these objects carry
    /// no name. The game's ExtEnumBase keeps the value and can register it.
    /// </summary>
    public ExtEnumBase(string value) { }
}

public class RainWorld
{
    public bool ExpeditionMode;
    public bool safariMode;

    public RainWorld()
    {
        Custom.rainWorld = this;
    }

    public void OnModsInit() => On.RainWorld.RunOnModsInit(self => { }, this);
}

public class MainLoopProcess
{
    public ProcessManager.ProcessID ID;

    public MainLoopProcess(ProcessManager manager, ProcessManager.ProcessID ID)
    {
        this.ID = ID;
    }
}

public class ProcessManager
{
    public class ProcessID : ExtEnumBase
    {
        public ProcessID(string value, bool register = false) : base(value) { }

        public static readonly ProcessID SleepScreen = new("SleepScreen");
        public static readonly ProcessID DeathScreen = new("DeathScreen");
        public static readonly ProcessID GhostScreen = new("GhostScreen");
        public static readonly ProcessID KarmaToMaxScreen = new("KarmaToMaxScreen");
        public static readonly ProcessID RedsGameOver = new("RedsGameOver");
    }

    public ProcessID upcomingProcess;

    public void RequestMainProcessSwitch(ProcessID ID)
    {
        upcomingProcess = ID;
    }
}

public class RainWorldGame
{
    public RainWorld rainWorld;
    public ProcessManager manager;
    public GameSession session;
    public bool wasAnArtificerDream;
    private int nextID;

    public RainWorldGame(ProcessManager manager, SaveState saveState)
    {
        this.manager = manager;
        rainWorld = saveState.progression.rainWorld;
        session = new StoryGameSession(this, saveState);
    }

    public bool IsStorySession => session is StoryGameSession;
    public StoryGameSession GetStorySession => session as StoryGameSession;
    public SlugcatStats.Name StoryCharacter => GetStorySession.saveState.saveStateNumber;
    public List<AbstractCreature> Players => session.Players;

    /// <summary>
    /// Returns a plain int counting up from 1, where the game's GetNewID returns an EntityID.
    /// </summary>
    public int GetNewID() => ++nextID;

    public void GoToRedsGameOver() => manager.RequestMainProcessSwitch(ProcessManager.ProcessID.RedsGameOver);

    public void GoToDeathScreen() => On.RainWorldGame.RunGoToDeathScreen(self =>
    {
        if (self.manager.upcomingProcess == null)
        {
            self.GetStorySession.saveState.SessionEnded(self, false, false);
            self.manager.RequestMainProcessSwitch(ProcessManager.ProcessID.DeathScreen);
        }
    }, this);

    /// <summary>
    /// Its original body is empty here, so exiting switches no process unless a hook does. The
    /// game's ExitToMenu requests a switch away from the game.
    /// </summary>
    public void ExitToMenu() => On.RainWorldGame.RunExitToMenu(self => { }, this);

    // A karma screen gets the save's karma, cap and reinforcement for its ladder.
    public void CommunicateWithUpcomingProcess(MainLoopProcess nextProcess) => On.RainWorldGame.RunCommunicateWithUpcomingProcess((self, next) =>
    {
        DeathPersistentSaveData data = self.GetStorySession.saveState.deathPersistentSaveData;
        (next as Menu.KarmaLadderScreen)?.GetDataFromGame(new IntVector2(data.karma, data.karmaCap), data.reinforcedKarma);
    }, this, nextProcess);
}

public class GameSession
{
    public RainWorldGame game;
    public List<AbstractCreature> Players = new();

    public GameSession(RainWorldGame game)
    {
        this.game = game;
    }

    public void AddPlayer(AbstractCreature player) => On.GameSession.RunAddPlayer((self, p) => self.Players.Add(p), this, player);
}

public class StoryGameSession : GameSession
{
    public SaveState saveState;
    public bool RedIsOutOfCycles;

    public StoryGameSession(RainWorldGame game, SaveState saveState) : base(game)
    {
        this.saveState = saveState;
    }

    /// <summary>
    /// Its original body is empty in this stub, so no flower appears unless a hook adds one. The
    /// game's method places a karma flower at the recorded death spot.
    /// </summary>
    public void PlaceKarmaFlowerOnDeathSpot() => On.StoryGameSession.RunPlaceKarmaFlowerOnDeathSpot(self => { }, this);
}

public class SlugcatStats
{
    public class Name : ExtEnumBase
    {
        public Name(string value, bool register = false) : base(value) { }

        public static readonly Name White = new("White");
        public static readonly Name Yellow = new("Yellow");
        public static readonly Name Red = new("Red");
    }

    public Name name;

    public SlugcatStats(Name name)
    {
        this.name = name;
    }
}

public class SoundID : ExtEnumBase
{
    public SoundID(string value, bool register = false) : base(value) { }

    public static readonly SoundID Slugcat_Eat_Karma_Flower = new("Slugcat_Eat_Karma_Flower");
    public static readonly SoundID Slugcat_Bite_Karma_Flower = new("Slugcat_Bite_Karma_Flower");
    public static readonly SoundID HUD_Karma_Reinforce_Flicker = new("HUD_Karma_Reinforce_Flicker");
    public static readonly SoundID HUD_Karma_Reinforce_Small_Circle = new("HUD_Karma_Reinforce_Small_Circle");
    public static readonly SoundID HUD_Karma_Reinforce_Contract = new("HUD_Karma_Reinforce_Contract");
    public static readonly SoundID HUD_Karma_Reinforce_Bump = new("HUD_Karma_Reinforce_Bump");
}

public static class ModManager
{
    public class Mod
    {
        public string id;
    }

    public static bool MSC;
    public static bool Expedition;
    public static bool CoopAvailable;
    public static List<Mod> ActiveMods = new();
}

// The game's registry of mods' option pages.
public static class MachineConnector
{
    private static readonly Dictionary<string, Menu.Remix.MixedUI.OptionInterface> registered = new();

    public static bool SetRegisteredOI(string modID, Menu.Remix.MixedUI.OptionInterface oi)
    {
        registered[modID] = oi;
        return true;
    }

    public static Menu.Remix.MixedUI.OptionInterface GetRegisteredOI(string modID) => registered.GetValueOrDefault(modID);
}

// A save-state string: sections "KEY<svB>value" joined by "<svA>".
public class SaveState
{
    public SlugcatStats.Name saveStateNumber;
    public DeathPersistentSaveData deathPersistentSaveData = new();
    public PlayerProgression progression;
    public List<string> unrecognizedSaveStrings = new();

    public SaveState(SlugcatStats.Name saveStateNumber, PlayerProgression progression) => On.SaveState.Runctor((self, number, prog) =>
    {
        self.saveStateNumber = number;
        self.progression = prog;
        prog.currentSaveState = self;
    }, this, saveStateNumber, progression);

    public void LoadGame(string str, RainWorldGame game) => On.SaveState.RunLoadGame((self, s, g) =>
    {
        foreach (string section in s.Split("<svA>", StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = section.Split("<svB>");
            if (pair[0] == "DEATHPERSISTENTSAVEDATA")
            {
                self.deathPersistentSaveData.FromString(pair[1]);
            }
            else
            {
                self.unrecognizedSaveStrings.Add(section);
            }
        }
    }, this, str, game);

    public string SaveToString() => "DEATHPERSISTENTSAVEDATA<svB>" + deathPersistentSaveData.SaveToString(false, false) + "<svA>"
        + string.Concat(unrecognizedSaveStrings.Select(s => s + "<svA>"));

    public void AddUnrecognized(string[] data) => unrecognizedSaveStrings.Add(data[0] + "<svB>" + data[1]);

    /// <summary>
    /// newMalnourished and game are ignored here, while the game's SessionEnded stores the
    /// malnourished flag on the save.
    /// </summary>
    public void SessionEnded(RainWorldGame game, bool survived, bool newMalnourished) => On.SaveState.RunSessionEnded((self, g, alive, malnourished) =>
    {
        if (alive)
        {
            self.deathPersistentSaveData.karma = Math.Min(self.deathPersistentSaveData.karma + 1, self.deathPersistentSaveData.karmaCap);
            self.progression.SaveToDisk(true, true, true);
        }
        else
        {
            self.progression.SaveProgressionAndDeathPersistentDataOfCurrentState(true, false);
        }
    }, this, game, survived, newMalnourished);

    public void IncreaseKarmaCapOneStep() => On.SaveState.RunIncreaseKarmaCapOneStep(self =>
    {
        DeathPersistentSaveData data = self.deathPersistentSaveData;
        data.karmaCap = data.karmaCap == 4 ? 6 : Math.Min(data.karmaCap + 1, 9);
        data.karma = data.karmaCap;
    }, this);

    public void ApplyCustomEndGame(RainWorldGame game, bool addFiveCycles) => On.SaveState.RunApplyCustomEndGame((self, g, five) =>
    {
        self.deathPersistentSaveData.karma = self.deathPersistentSaveData.karmaCap;
    }, this, game, addFiveCycles);
}

// Death-persistent data: entries "KEY<dpB>value" joined by "<dpA>".
public class DeathPersistentSaveData
{
    public int karma;
    public int karmaCap = 4;
    public bool reinforcedKarma;

    // Saved as a death, the reinforcement is used up, or else the karma drops one.
    public string SaveToString(bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit) => On.DeathPersistentSaveData.RunSaveToString((self, died, quit) =>
        "REINFORCEDKARMA<dpB>" + (self.reinforcedKarma && !died ? 1 : 0)
        + "<dpA>KARMA<dpB>" + (died && !self.reinforcedKarma ? Math.Max(0, self.karma - 1) : self.karma)
        + "<dpA>KARMACAP<dpB>" + self.karmaCap + "<dpA>", this, saveAsIfPlayerDied, saveAsIfPlayerQuit);

    internal void FromString(string s)
    {
        foreach (string entry in s.Split("<dpA>", StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = entry.Split("<dpB>");
            switch (pair[0])
            {
                case "REINFORCEDKARMA": reinforcedKarma = pair[1] == "1"; break;
                case "KARMA": karma = int.Parse(pair[1]); break;
                case "KARMACAP": karmaCap = int.Parse(pair[1]); break;
            }
        }
    }
}

// Keeps the progression as lines in memory; the save state is the line "SAVE STATE<progDivB>...".
public class PlayerProgression
{
    private const string SaveStateLine = "SAVE STATE<progDivB>";

    public RainWorld rainWorld;
    public SaveState currentSaveState;
    private string[] progLines = [];

    public PlayerProgression(RainWorld rainWorld)
    {
        this.rainWorld = rainWorld;
    }

    public void WipeSaveState(SlugcatStats.Name saveStateNumber)
    {
        progLines = progLines.Where(l => !l.StartsWith(SaveStateLine)).ToArray();
    }

    public string[] GetProgLinesFromMemory() => On.PlayerProgression.RunGetProgLinesFromMemory(self => (string[])self.progLines.Clone(), this);

    public bool SaveToDisk(bool saveCurrentState, bool saveMaps, bool saveMiscProg) => On.PlayerProgression.RunSaveToDisk((self, current, maps, misc) =>
    {
        List<string> lines = self.GetProgLinesFromMemory().ToList();
        if (current)
        {
            lines.RemoveAll(l => l.StartsWith(SaveStateLine));
            lines.Add(SaveStateLine + self.currentSaveState.SaveToString());
        }
        self.progLines = lines.ToArray();
        return true;
    }, this, saveCurrentState, saveMaps, saveMiscProg);

    // Writes the current death-persistent data into the stored save state, then saves.
    public bool SaveProgressionAndDeathPersistentDataOfCurrentState(bool saveAsDeath, bool saveAsQuit) => On.PlayerProgression.RunSaveProgressionAndDeathPersistentDataOfCurrentState((self, death, quit) =>
    {
        string data = "DEATHPERSISTENTSAVEDATA<svB>" + self.currentSaveState.deathPersistentSaveData.SaveToString(death, quit);
        for (int i = 0; i < self.progLines.Length; i++)
        {
            if (self.progLines[i].StartsWith(SaveStateLine))
            {
                string[] sections = self.progLines[i].Split("<svA>");
                int at = Array.FindIndex(sections, s => s.Contains("DEATHPERSISTENTSAVEDATA<svB>"));
                sections[at] = (at == 0 ? SaveStateLine : "") + data;
                self.progLines[i] = string.Join("<svA>", sections);
            }
        }
        return self.SaveToDisk(false, false, true);
    }, this, saveAsDeath, saveAsQuit);
}

public class Oracle
{
    public class OracleID : ExtEnumBase
    {
        public OracleID(string value, bool register = false) : base(value) { }

        public static readonly OracleID SS = new("SS");
    }

    public OracleID ID;
    public Room room;
}

public class SSOracleBehavior
{
    public class Action : ExtEnumBase
    {
        public Action(string value, bool register = false) : base(value) { }

        public static readonly Action General_Idle = new("General_Idle");
        public static readonly Action General_GiveMark = new("General_GiveMark");
    }

    public Action action;
    public int inActionCounter;
    public Oracle oracle;

    public void Update(bool eu) => On.SSOracleBehavior.RunUpdate((self, e) => self.inActionCounter++, this, eu);
}
