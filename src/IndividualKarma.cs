/*
 * Keeps a separate karma value for each of up to four co-op players and folds them into the single
 * shared karma that the save stores. Hooks registered in OnEnable feed session events into shared
 * fields. SessionEndHook and SaveProgressionHook mark deaths and starvation and set
 * sessionCompleted. SaveToDiskHook then applies the per-player change once, stores the rounded
 * average, and the save hooks splice that average and a KARMADATA record into the serialized text.
 * LoadGameHook clears state, lets the base game load, then restores per-player records through
 * LoadData, while cap changes from ghosts, oracles and passages are copied to every player's
 * karma.
 */
using System.Collections.Generic;
using BepInEx;
using UnityEngine;
using RWCustom;
using JollyCoop;
using Menu;
using HUD;

namespace Individual_Karma;


[BepInPlugin(
    GUID,
    NAME,
    VERSION
    )]
public class IndividualKarmaMain : BaseUnityPlugin
{
    /// <summary>
    /// Helper objects are built in OnEnable with this instance, and several hooks are methods on
    /// them.
    /// </summary>
    public Graphics graphics;
    public Utilities utilities;
    public KarmaFlowerHandling flowerHandling;

    //default saved data structure
    public PlayerData[] playerdata = new PlayerData[4] { new(), new(), new(), new() };
    public List<WorldCoordinate?> FlowerCoords = new();

    /// <summary>
    /// Set in OnModInit when the food-bar mod id is active; when true, starvation is judged per
    /// player through HandleFoodBars instead of by the shared malnourished flag.
    /// </summary>
    private bool foodBars = false;

    /// <summary>
    /// Counts AddPlayer calls since the last reset and bounds the loops in SaveData and
    /// AVGOfPlayerKarma; StartHook and ClearData set it back to zero.
    /// </summary>
    public int playercount = 0;
    /// <summary>
    /// Karma given to players that have no saved record: 2 for the Red campaign, 0 otherwise, or
    /// the expedition's temporary karma.
    /// </summary>
    public int startKarma = 0;
    /// <summary>
    /// Rounded average of player karma, written into the save's KARMA field and into the -1 record
    /// of KARMADATA.
    /// </summary>
    public int currentAVG = 0;
    /// <summary>
    /// Average as it stood at load time, written back to the shared karma just before the karma
    /// ladder and related screens receive data.
    /// </summary>
    public int prevAVG = 0;
    /// <summary>
    /// Highest karma any player can hold; SaveToDiskHook clamps each player to it, and ClearData
    /// resets it to 9.
    /// </summary>
    public int CurrentCap = 9;
    /// <summary>
    /// One-shot flag: set when a session ends or a death is saved, cleared once SaveToDiskHook has
    /// applied the karma change.
    /// </summary>
    public bool sessionCompleted = false;
    public bool Malnourished = false;
    /// <summary>
    /// Set when a session ended in survival, so that a later death save in SaveProgressionHook does
    /// not mark every player dead; only ClearData resets it.
    /// </summary>
    public bool surviveFlag = false;
    /// <summary>
    /// KARMADATA payload from a SaveToDisk call that did not save the current state; ProgMemHook
    /// writes it into the stored progression lines and then empties it.
    /// </summary>
    public string EditProgData = "";

    public const string GUID = "TeltaDor.IndividualKarma";
    public const string NAME = "Indivudual Karma";
    public const string VERSION = "0.0.1";
    
    /// <summary>
    /// The helper objects must exist before the hooks are attached, because creating a delegate
    /// from a method of a null instance throws.
    /// </summary>
    public void OnEnable()
    {
        Sounds.Initialize();

        utilities = new(this);
        graphics = new(this);
        flowerHandling = new(this);

        //player arrow hooks
        On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.ctor += graphics.ArrowHook;
        On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.Draw += graphics.ArrowDrawHook;
        On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.Update += graphics.ArrowUpdateHook;
        On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.ClearSprites += graphics.ArrowClearHook;

        //karmaladder hooks
        On.Menu.KarmaLadder.ctor += graphics.KarmaLadderHook;
        On.Menu.KarmaLadder.GoToKarma += graphics.GoToKarmaHook;

        //miscellaneous hooks
        On.SaveState.LoadGame += LoadGameHook;
        On.SaveState.SessionEnded += SessionEndHook;
        On.GameSession.AddPlayer += AddPlayerHook;
        On.PlayerProgression.SaveProgressionAndDeathPersistentDataOfCurrentState += SaveProgressionHook;
        On.RainWorldGame.GoToDeathScreen += DeathScreenHook;
        On.Menu.KarmaLadderScreen.StartGame += StartHook;
        On.PlayerProgression.SaveToDisk += SaveToDiskHook;
        On.PlayerProgression.GetProgLinesFromMemory += ProgMemHook;
        On.DeathPersistentSaveData.SaveToString += DeathSaveHook;
        On.Menu.GhostEncounterScreen.ctor += GhostEncounterHook;
        On.RainWorldGame.CommunicateWithUpcomingProcess += GameCommunicateHook;
        On.SaveState.IncreaseKarmaCapOneStep += KarmaCapIncreaseHook;
        On.SSOracleBehavior.Update += IteratorUpdateHook;
        On.SaveState.ctor += SaveStateHook;
        On.RainWorldGame.ExitToMenu += ExitHook;
        On.SaveState.ApplyCustomEndGame += PassageHook;

        On.RainWorld.OnModsInit += OnModInit;

        //karma flower hooks
        On.KarmaFlower.BitByPlayer += flowerHandling.KarmaFlowerBitHook;
        On.Player.Die += flowerHandling.PlayerDieHook;
        On.StoryGameSession.PlaceKarmaFlowerOnDeathSpot += flowerHandling.PlaceKarmaFlowerHook;
        On.RegionState.AdaptWorldToRegionState += flowerHandling.AdaptWorldHook;
        On.HUD.Map.ctor += flowerHandling.MapHook;

        
        On.Player.Update += flowerHandling.PlayerUpdateHook;
    }

    #region KarmaData Code

    //check if other mods are active
    public void OnModInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        // Reset on every mod initialization, so a mod that is no longer active does not leave the
        // flag set.
        foodBars = false;
        foreach (var mod in ModManager.ActiveMods)
        {
            if(mod.id == "modauthor.individualfoodbars")
            {
                foodBars = true;
            }
        }
        // Registers the Options menu interface under this plugin's GUID.
        MachineConnector.SetRegisteredOI(GUID, new Options());
        orig(self);
    }

    /// <summary>
    /// A passage restores every player to the current cap before the base end-game logic runs.
    /// </summary>
    private void PassageHook(On.SaveState.orig_ApplyCustomEndGame orig, SaveState self, RainWorldGame game, bool addFiveCycles)
    {
        foreach(PlayerData d in playerdata)
        {
            d.karma = CurrentCap;
        }
        orig(self, game, addFiveCycles);
    }

    private void ExitHook(On.RainWorldGame.orig_ExitToMenu orig, RainWorldGame self)
    {
        // The reset runs after the base exit, so the next game starts from default values.
        orig(self);
        ClearData(true);
    }

    /// <summary>
    /// Every new SaveState wipes the tracked data, and startKarma is chosen for players that will
    /// load no saved record.
    /// </summary>
    private void SaveStateHook(On.SaveState.orig_ctor orig, SaveState self, SlugcatStats.Name saveStateNumber, PlayerProgression progression)
    {
        ClearData(true);
        startKarma = saveStateNumber == SlugcatStats.Name.Red ? 2 : 0;

        // In expedition mode the run's temporary karma replaces the campaign default.
        if (ModManager.Expedition && Custom.rainWorld.ExpeditionMode)
        {
            startKarma = Expedition.ExpeditionGame.tempKarma;
        }
        orig(self, saveStateNumber, progression);
    }

    /// <summary>
    /// At frame 300 of the give-mark action, all players are filled to the cap. The cap is raised
    /// to 9 only for some campaigns: without MSC, every campaign but Red; with MSC, only at the SS
    /// oracle and not for Spear, Red, Gourmand or Artificer.
    /// </summary>
    private void IteratorUpdateHook(On.SSOracleBehavior.orig_Update orig, SSOracleBehavior self, bool eu)
    {
        if(self.action == SSOracleBehavior.Action.General_Idle)
        {
        }
        else if (self.action == SSOracleBehavior.Action.General_GiveMark)
        {
            // The counter passes 300 on a single update, so the fill happens once per mark.
            if (self.inActionCounter == 300)
            {
                if (!(ModManager.MSC && self.oracle.room.game.StoryCharacter == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear && self.oracle.ID == Oracle.OracleID.SS))
                {
                    if (self.oracle.room.game.StoryCharacter != SlugcatStats.Name.Red &&
                        !(ModManager.MSC && self.oracle.room.game.StoryCharacter == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Gourmand) &&
                        (!ModManager.MSC || (self.oracle.ID == Oracle.OracleID.SS && self.oracle.room.game.StoryCharacter != MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer)))
                    {
                        CurrentCap = 9;
                    }
                }

                foreach (PlayerData d in playerdata)
                {
                    d.karma = CurrentCap;
                }
            }
        }
        orig(self, eu);
    }

    /// <summary>
    /// Raises the cap one step, skipping 5 (4 becomes 6, 7 becomes 8, 9 stays 9), and fills every
    /// player to the new cap before the base method runs.
    /// </summary>
    private void KarmaCapIncreaseHook(On.SaveState.orig_IncreaseKarmaCapOneStep orig, SaveState self)
    {
        if(CurrentCap == 4)
        {
            CurrentCap = 6;
        }
        else if(CurrentCap < 9)
        {
            CurrentCap++;
        }

        foreach (PlayerData d in playerdata)
        {
            d.karma = CurrentCap;
        }

        orig(self);
    }

    private void GameCommunicateHook(On.RainWorldGame.orig_CommunicateWithUpcomingProcess orig, RainWorldGame self, MainLoopProcess nextProcess)
    {
        // Before the base method hands data to the karma ladder, dream screens, Red's slideshow or
        // the MSC screens, the shared karma is set to the load-time average, so those screens
        // receive that value rather than the one SaveToDiskHook wrote.
        if(nextProcess is KarmaLadderScreen || nextProcess is DreamScreen
            || (self.StoryCharacter == SlugcatStats.Name.Red && nextProcess is SlideShow)
            || (ModManager.MSC && (nextProcess is MoreSlugcats.ScribbleDreamScreen || nextProcess is MoreSlugcats.ScribbleDreamScreenOld || nextProcess is SlideShow || nextProcess is EndCredits)))
        {
            self.GetStorySession.saveState.deathPersistentSaveData.karma = prevAVG;
        }
        orig(self, nextProcess);
    }

    /// <summary>
    /// Leaving the ladder screen zeroes the player count so that AddPlayerHook recounts players as
    /// the next session adds them, instead of adding to last cycle's count.
    /// </summary>
    private void StartHook(On.Menu.KarmaLadderScreen.orig_StartGame orig, KarmaLadderScreen self)
    {
        playercount = 0;
        orig(self);
    }

    private void GhostEncounterHook(On.Menu.GhostEncounterScreen.orig_ctor orig, GhostEncounterScreen self, ProcessManager manager, ProcessManager.ProcessID ID)
    {
        // These MSC screens drop the cap and every player's karma to 0, a plain ghost raises the
        // cap one step, and KarmaToMaxScreen fills every player to the cap.
        if (ID == MoreSlugcats.MoreSlugcatsEnums.ProcessID.KarmaToMinScreen || ID == MoreSlugcats.MoreSlugcatsEnums.ProcessID.VengeanceGhostScreen)
        {
            CurrentCap = 0;

            foreach (PlayerData d in playerdata)
            {
                d.karma = 0;
            }
        }
        else if (ID == ProcessManager.ProcessID.GhostScreen)
        {
            // Same step as KarmaCapIncreaseHook. Example: cap 4 becomes 6, cap 5 becomes 6, 9 stays 9.
            CurrentCap += CurrentCap == 4 ? 2 : CurrentCap < 9 ? 1 : 0;

            foreach (PlayerData d in playerdata)
            {
                d.karma = CurrentCap;
            }
        }
        else if (ID == ProcessManager.ProcessID.KarmaToMaxScreen)
        {
            foreach (PlayerData d in playerdata)
            {
                d.karma = CurrentCap;
            }
        }
        orig(self, manager, ID);
    }


    #region save hooks
    /// <summary>
    /// Lets the base method serialize, then swaps the KARMA field's value for currentAVG. Example:
    /// "&lt;dpA&gt;KARMA&lt;dpB&gt;3" with currentAVG 5 becomes "&lt;dpA&gt;KARMA&lt;dpB&gt;5". The
    /// leading "&gt;" ties the match to the end of the preceding "&lt;dpA&gt;" separator, so a
    /// field whose name only ends in KARMA is not replaced as well.
    /// </summary>
    private string DeathSaveHook(On.DeathPersistentSaveData.orig_SaveToString orig, DeathPersistentSaveData self, bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit)
    {
        string saveString = orig(self, saveAsIfPlayerDied, saveAsIfPlayerQuit);
        string[] sections = System.Text.RegularExpressions.Regex.Split(saveString, "<dpA>");
        string oldData = "";
        foreach (string section in sections)
        {
            string[] fields = System.Text.RegularExpressions.Regex.Split(section, "<dpB>");
            if (fields[0] == "KARMA")
            {
                oldData = ">KARMA<dpB>" + fields[1];
            }
        }
        return System.Text.RegularExpressions.Regex.Replace(saveString, oldData, ">KARMA<dpB>" + currentAVG);
    }

    private bool SaveToDiskHook(On.PlayerProgression.orig_SaveToDisk orig, PlayerProgression self, bool saveCurrentState, bool saveMaps, bool saveMiscProg)
    {
        Logger.LogDebug("SaveToDiskHook Begin");
        Logger.LogDebug($"saveCurrentState:{saveCurrentState} | saveMaps:{saveMaps} | saveMiscProg:{saveMiscProg}");
        WriteToLog($"currentcap = {CurrentCap}");

        // The karma change is applied only once per completed session, then the flag is cleared;
        // SaveToDisk can run many times otherwise.
        if (sessionCompleted)
        {
            foreach (PlayerData d in playerdata)
            {
                Logger.LogDebug("Player data being Updated");
                d.karma += sessionCompleted ? (d.playerDied ? (d.reinforcedKarma ? 0 : (-1 - d.starvedCycles)) : 1) : 0;
                d.karma = Mathf.Max(0, d.karma > CurrentCap ? CurrentCap : d.karma);
                // Reinforcement is used up only by a death; a surviving player keeps it.
                d.reinforcedKarma = !d.playerDied && d.reinforcedKarma;
                // A death clears the starvation count, while survival lets it keep growing across
                // cycles.
                d.starvedCycles = d.playerDied ? 0 : d.starvedCycles;
                Logger.LogDebug($"Karma:{d.karma} | KarmaReinforced:{d.reinforcedKarma} | Died:{d.playerDied}");
            }
            sessionCompleted = false;

            currentAVG = AVGOfPlayerKarma();

            // Guarded because SaveToDisk can run while no current save state exists.
            if (self.currentSaveState != null)
            {
                self.currentSaveState.deathPersistentSaveData.karma = currentAVG;
                Logger.LogDebug($"AVG set to {currentAVG}");
            }
        }

        // With the current state saved, the record is added to the save state's unrecognized
        // strings; otherwise only the payload is kept for ProgMemHook to splice into the stored
        // lines.
        if (saveCurrentState)
        {
            self.currentSaveState.AddUnrecognized(SaveData());
        }
        else
        {
            EditProgData = SaveData()[1];
        }
        Logger.LogDebug("SaveToDiskHook End");
        return orig(self, saveCurrentState, saveMaps, saveMiscProg);
    }

    /// <summary>
    /// After the base method reads the saved progression lines, a pending payload replaces the old
    /// KARMADATA payload in the SAVE STATE line, and the KARMA field is set to currentAVG when its
    /// stored value differs.
    /// </summary>
    private string[] ProgMemHook(On.PlayerProgression.orig_GetProgLinesFromMemory orig, PlayerProgression self)
    {
        string[] lines = orig(self);

        if (EditProgData != "")
        {
            Logger.LogDebug("ProgMemHook Begin");
            string oldData = "";
            string oldDeathData = "";

            for (int i = 0; i < lines.Length; i++)
            {
                string[] progFields = System.Text.RegularExpressions.Regex.Split(lines[i], "<progDivB>");
                if (progFields[0] == "SAVE STATE")
                {
                    var svSections = System.Text.RegularExpressions.Regex.Split(progFields[1], "<svA>");
                    foreach (var svSection in svSections)
                    {
                        var svFields = System.Text.RegularExpressions.Regex.Split(svSection, "<svB>");
                        if (svFields[0] == "KARMADATA")
                        {
                            oldData = svFields[1];
                        }

                        if (svFields[0] == "DEATHPERSISTENTSAVEDATA")
                        {
                            var dpSections = System.Text.RegularExpressions.Regex.Split(svFields[1], "<dpA>");
                            foreach (var dpSection in dpSections)
                            {
                                var dpFields = System.Text.RegularExpressions.Regex.Split(dpSection, "<dpB>");
                                if (dpFields[0] == "KARMA")
                                {
                                    // A KARMA value that cannot be parsed counts as 0, so it
                                    // differs from any nonzero average and gets replaced.
                                    int oldKarma = int.TryParse(dpFields[1], out int result) ? result : 0;
                                    if (oldKarma != currentAVG)
                                        oldDeathData = ">" + dpSection;
                                }
                            }
                        }
                    }

                    if(oldData != "")
                        lines[i] = System.Text.RegularExpressions.Regex.Replace(lines[i], oldData, EditProgData);
                    else
                        Logger.LogDebug("OLDDATA WAS EMPTY!");

                    if(oldDeathData != "")
                        lines[i] = System.Text.RegularExpressions.Regex.Replace(lines[i], oldDeathData, ">KARMA<dpB>" + currentAVG);
                    else
                        Logger.LogDebug("Karmadata WAS EMPTY!");
                }
            }
            // Cleared so the splice runs once per SaveToDisk call that produced it.
            EditProgData = "";
            Logger.LogDebug("ProgMemHook End");
        }

        return lines;
    }

    /// <summary>
    /// Replaces the base method outright, since orig is never called. In expedition mode, a doomed
    /// unlock or all players at karma 0, without reinforcement, ends the run: the save is wiped and
    /// the game-over screen is requested. Otherwise a death costs one temporary karma or uses up
    /// the reinforcement.
    /// </summary>
    private void DeathScreenHook(On.RainWorldGame.orig_GoToDeathScreen orig, RainWorldGame self)
    {
        if (ModManager.Expedition && self.rainWorld.ExpeditionMode)
        {
            // AllPlayersAtMinKarma checks every entry of playerdata, including slots beyond
            // playercount.
            if ((Expedition.ExpeditionGame.activeUnlocks.Contains("bur-doomed") || AllPlayersAtMinKarma()) && !self.GetStorySession.saveState.deathPersistentSaveData.reinforcedKarma)
            {
                if (Expedition.ExpeditionGame.runData == null)
                {
                    self.GetStorySession.saveState.SessionEnded(self, false, false);
                    Expedition.ExpeditionGame.runData = Menu.SlugcatSelectMenu.MineForSaveData(self.manager, Expedition.ExpeditionData.slugcatPlayer);
                }
                self.GetStorySession.saveState.progression.WipeSaveState(Expedition.ExpeditionData.slugcatPlayer);
                self.manager.RequestMainProcessSwitch(Expedition.ExpeditionEnums.ProcessID.ExpeditionGameOver);
                return;
            }
            else if (!self.GetStorySession.saveState.deathPersistentSaveData.reinforcedKarma)
            {
                Expedition.ExpeditionGame.tempKarma--;
            }
            else
            {
                Expedition.ExpeditionGame.tempReinforce = false;
            }
        }

        // Nothing is done while another process switch is already pending.
        if (self.manager.upcomingProcess == null)
        {
            // Outside expedition mode, a Red story session with no cycles left goes to Red's
            // game-over instead of the death screen.
            if (self.IsStorySession && self.GetStorySession.RedIsOutOfCycles && !self.rainWorld.ExpeditionMode)
            {
                self.GoToRedsGameOver();
                return;
            }
            self.GetStorySession.saveState.SessionEnded(self, false, false);
            self.manager.RequestMainProcessSwitch(ProcessManager.ProcessID.DeathScreen);
        }
    }

    /// <summary>
    /// A death save marks every player dead and flags the session for SaveToDiskHook, unless the
    /// session already ended in survival.
    /// </summary>
    private bool SaveProgressionHook(On.PlayerProgression.orig_SaveProgressionAndDeathPersistentDataOfCurrentState orig, PlayerProgression self, bool saveAsDeath, bool saveAsQuit)
    {
        Logger.LogDebug("SaveProgressionHook Begin");
        if (saveAsDeath && !surviveFlag)
        {
            Logger.LogDebug("Saving as death");
            foreach(PlayerData d in playerdata)
            {
                d.playerDied = true;
            }
            sessionCompleted = true;
        }

        Logger.LogDebug("SaveProgressionHook End");
        return orig(self, saveAsDeath, saveAsQuit);
    }

    #endregion

    private void AddPlayerHook(On.GameSession.orig_AddPlayer orig, GameSession self, AbstractCreature player)
    {
        Logger.LogDebug("added a player");
        playercount++;
        orig(self, player);
    }
    
    /// <summary>
    /// Records malnourishment and who died, then flags the session for SaveToDiskHook and copies
    /// the save's karma cap into CurrentCap before the base session-end code runs.
    /// </summary>
    private void SessionEndHook(On.SaveState.orig_SessionEnded orig, SaveState self, RainWorldGame game, bool survived, bool newMalnourished)
    {
        Logger.LogDebug("SessionEndHook Begin");
        Malnourished = newMalnourished;

        if (survived)
        {
            surviveFlag = true;

            Logger.LogInfo("survived");
            for (int i = 0; i < game.Players.Count; i++)
            {
                // Without the food-bar mod, the shared malnourished flag penalizes every player
                // index: one more starved cycle and loss of reinforcement.
                if(!foodBars & newMalnourished)
                {
                    playerdata[i].starvedCycles++;
                    playerdata[i].reinforcedKarma = false;
                }

                if (foodBars)
                {
                    HandleFoodBars(i);
                }
                
                // Each player's own alive state decides death, so a player who died during a
                // surviving session still loses karma in SaveToDiskHook.
                playerdata[i].playerDied = !(game.Players[i].state as PlayerState).alive;
            }
        }
        else
        {
            // A failed session counts as a death for all players.
            Logger.LogInfo("didnt survive");
            foreach (PlayerData d in playerdata)
            {
                d.playerDied = true;
            }
        }
        Logger.LogInfo("setting current cap to death data cap");
        sessionCompleted = true;
        CurrentCap = self.deathPersistentSaveData.karmaCap;
        Logger.LogInfo("Base game Session end code here");
        orig(self, game, survived, newMalnourished);
        Logger.LogDebug("SessionEndHook End");
    }
    
    /// <summary>
    /// Clears all tracked data, lets the base game parse the save, then takes the shared karma and
    /// cap from the loaded death-persistent data as the starting average and cap.
    /// </summary>
    private void LoadGameHook(On.SaveState.orig_LoadGame orig, SaveState self, string str, RainWorldGame game)
    {
        Logger.LogDebug("LoadGameHook Begin");
        Logger.LogInfo("Resetting data");
        ClearData(true);

        if(game != null)
            graphics.expeditionMode = game.rainWorld.ExpeditionMode;

        Logger.LogInfo("Base game Load Game code here");
        orig(self, str, game);

        Logger.LogInfo("setting current AVG and CAP to death persistant data");
        currentAVG = self.deathPersistentSaveData.karma;
        CurrentCap = self.deathPersistentSaveData.karmaCap;

        if (!ModManager.CoopAvailable)
        {
            Logger.LogInfo("Coop not enabled, dont load data");
            // The save's shared karma stands for every player and is the ladder's start, and
            // stored KARMADATA is dropped so the next save does not add a second copy.
            foreach (PlayerData d in playerdata)
            {
                d.karma = currentAVG;
                d.startKarma = currentAVG;
            }
            prevAVG = currentAVG;
            self.unrecognizedSaveStrings.RemoveAll(s => s.Contains("KARMADATA"));
        }
        else
        {
            // An empty save string or safari mode loads no records, so every player falls back to
            // startKarma below.
            if (str == "" || self.progression.rainWorld.safariMode)
            {
                Logger.LogInfo("No Data to Load");
            }
            else
            {
                foreach (PlayerData d in playerdata)
                {
                    // LoadData sets hadData only for records it finds, so any player not in the
                    // save keeps false here.
                    d.hadData = false;
                }
                Logger.LogInfo("Loading data");

                LoadData(str);

                Logger.LogDebug("setting players without saved data to defaults");
            }

            foreach (PlayerData d in playerdata)
            {
                if (!d.hadData)
                {
                    d.karma = startKarma;
                    d.startKarma = startKarma;
                }
            }

            // The shared karma becomes the average, taken from the -1 record when one was loaded,
            // or otherwise from the save's own value.
            self.deathPersistentSaveData.karma = currentAVG;

            // Removes every stored KARMADATA entry so the next save adds only a fresh one.
            // Decrementing both i and count after RemoveAt keeps the scan in step: with entries
            // [A, KARMADATA, KARMADATA], removal at i=1 shifts the second match to index 1, which
            // is checked next.
            int count = self.unrecognizedSaveStrings.Count;
            for (var i = 0; i < count; i++)
            {
                var entry = self.unrecognizedSaveStrings[i];
                if (entry.Contains("KARMADATA"))
                {
                    Logger.LogDebug("cleaning KARMADATA");
                    self.unrecognizedSaveStrings.RemoveAt(i);
                    i--;
                    count--;
                }
            }
            prevAVG = currentAVG;
            Logger.LogDebug("LoadGameHook End");
        }
    }

    /// <summary>
    /// Builds the KARMADATA payload. The first record has index -1, carries the average and filler
    /// fields, and is followed by one record per counted player. Example with two players:
    /// "-1&lt;kdB&gt;5&lt;kdB&gt;False&lt;kdB&gt;0&lt;kdB&gt;null&lt;kdA&gt;0&lt;kdB&gt;6&lt;kdB&gt;False&lt;kdB&gt;1&lt;kdB&gt;null&lt;kdA&gt;1...".
    /// </summary>
    private string[] SaveData()
    {
        string fullData = "";

        fullData += (-1) + "<kdB>" + currentAVG + "<kdB>" + false + "<kdB>" + 0 + "<kdB>null";

        for(int i = 0; i < playercount; i++)
        {
            PlayerData p = playerdata[i];

            fullData += "<kdA>" + i + "<kdB>" + p.karma + "<kdB>" + p.reinforcedKarma + "<kdB>" + p.starvedCycles + "<kdB>" + (p.karmaFlowerPos.HasValue? p.karmaFlowerPos.Value.SaveToString() : "null");
        }

        return ["KARMADATA", fullData];

    }

    /// <summary>
    /// Reads the first KARMADATA section of a save string. Record -1 sets currentAVG, and every
    /// other record replaces that player's entry. Missing or unparsable fields default to 0, false
    /// or "null", which means no flower position.
    /// </summary>
    private void LoadData(string data)
    {
        Logger.LogDebug("Loading Data");

        var sections = System.Text.RegularExpressions.Regex.Split(data, "<svA>");
        foreach (string section in sections)
        {
            var fields = System.Text.RegularExpressions.Regex.Split(section, "<svB>");

            if (fields[0] == "KARMADATA")
            {
                Logger.LogDebug("KARMADATA Found");
                Logger.LogDebug("KARMADATA = " + fields[1]);

                var records = System.Text.RegularExpressions.Regex.Split(fields[1], "<kdA>");
                foreach (string record in records)
                {
                    Logger.LogDebug("karmadata = " + record);

                    var recordFields = System.Text.RegularExpressions.Regex.Split(record, "<kdB>");
                    int pNum = recordFields.Length > 0 ? (int.TryParse(recordFields[0], out int result) ? result : 0) : 0;
                    int karma = recordFields.Length > 1 ? (int.TryParse(recordFields[1], out int result1) ? result1 : 0) : 0;
                    bool reinforced = recordFields.Length > 2 ? (bool.TryParse(recordFields[2], out bool result2) ? result2 : false) : false;
                    int cycles = recordFields.Length > 3 ? (int.TryParse(recordFields[3], out int result3) ? result3 : 0) : 0;
                    string flowerstring = recordFields.Length > 4 ? recordFields[4] : "null";
                    
                    if (pNum == -1)
                    {
                        Logger.LogDebug($"AVG set to {karma}");
                        currentAVG = karma;
                    }
                    else
                    {
                        Logger.LogDebug($"Player {pNum} set to | Karma:{karma} | KarmaReinforced:{reinforced} | starvedcycles:{cycles} | KarmaFlowerPos:{flowerstring}");
                        playerdata[pNum] = new PlayerData(karma, reinforced, cycles, flowerstring == "null" ? null : WorldCoordinate.FromString(flowerstring));
                        // Set after construction, because the constructor leaves hadData false.
                        playerdata[pNum].hadData = true;
                    }
                }
                break;
            }
        }

    }

    private bool AllPlayersAtMinKarma()
    {
        foreach(PlayerData d in playerdata)
        {
            if(d.karma > 0) return false;
        }
        return true;
    }

    /// <summary>
    /// Averages the first playercount players with Unity's RoundToInt, which sends halves to the
    /// even integer. Example: karma 3 and 6 gives 4.5, which rounds to 4; karma 3 and 4 gives 3.5,
    /// which also rounds to 4. With no counted players the result is 0.
    /// </summary>
    private int AVGOfPlayerKarma()
    {
        int sum = 0;
        if (playercount != 0)
        {
            for (int i = 0; i < playercount; i++)
            {
                sum += playerdata[i].karma;
            }
            sum = Mathf.RoundToInt((float)sum / playercount);
        }
        return sum;
    }

    public void WriteToLog(string s)
    {
        Logger.LogDebug(s);
    }

    /// <summary>
    /// With clearPlayers false the player array is kept and only the shared state is reset.
    /// </summary>
    private void ClearData(bool clearPlayers)
    {
        WriteToLog("Clearing data");

        if(clearPlayers) playerdata = new PlayerData[] { new PlayerData(), new PlayerData(), new PlayerData(), new PlayerData() };
        FlowerCoords.Clear();
        playercount = 0;
        currentAVG = 0;
        prevAVG = 0;
        CurrentCap = 9;
        sessionCompleted = false;
        Malnourished = false;
        surviveFlag = false;
        EditProgData = "";
    }

    #endregion

    /// <summary>
    /// Asks the food-bar mod whether player i went hungry, and if so applies the same penalty as
    /// the shared malnourished path.
    /// </summary>
    private void HandleFoodBars(int i)
    {
        if (IndividualFoodBars.Main.IsMalnourished(i))
        {
            playerdata[i].starvedCycles++;
            playerdata[i].reinforcedKarma = false;
        }
    }
}

/// <summary>
/// Per-player karma state; LoadData and SaveData convert it to and from one KARMADATA record.
/// </summary>
public class PlayerData
{
    /// <summary>
    /// The karma this player loaded with or was given as a default.
    /// </summary>
    public int startKarma;
    public int karma;
    /// <summary>
    /// The reinforcement state that was passed to the constructor.
    /// </summary>
    public bool wasReinforced;
    public bool reinforcedKarma;
    public int starvedCycles;
    public bool playerDied;
    /// <summary>
    /// True only when LoadData found a record for this player; players left false get startKarma in
    /// LoadGameHook.
    /// </summary>
    public bool hadData;

    public bool placeKarmaFlower;
    /// <summary>
    /// Saved as the last record field through SaveToString, or as "null" when absent.
    /// </summary>
    public WorldCoordinate? karmaFlowerPos;

    /// <summary>
    /// startKarma copies the loaded karma, and hadData is left false for the caller to set.
    /// </summary>
    public PlayerData(int karma, bool reinforcedKarma, int starvedCycles, WorldCoordinate? karmaFlowerPos)
    {
        startKarma = karma;
        this.karma = karma;
        this.starvedCycles = starvedCycles;
        wasReinforced = reinforcedKarma;
        this.reinforcedKarma = reinforcedKarma;
        this.karmaFlowerPos = karmaFlowerPos;
        hadData = false;
        placeKarmaFlower = false;
        playerDied = false;
    }

    /// <summary>
    /// Gives an empty player with karma 0; startKarma and starvedCycles keep their default of 0.
    /// </summary>
    public PlayerData()
    {
        karma = 0;
        reinforcedKarma = false;
        playerDied = false;
        hadData = false;
        placeKarmaFlower = false;
        karmaFlowerPos = null;
    }
}
