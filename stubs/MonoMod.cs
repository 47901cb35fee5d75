// Stand-in for MonoMod's generated On.* hook events. A hooked stand-in method calls Run<Method>
// with its own body as orig: the plug-in's handler runs in its place and may call orig, as a
// detour would. One plug-in per process, as BepInEx loads it.
using UnityEngine;
using RWCustom;

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        /// <summary>
        /// If more than one handler is added, the event calls each with the same orig, so the
        /// original body can run once per handler. MonoMod instead chains hooks, so each handler's
        /// orig calls the next hook and only the last reaches the original.
        /// </summary>
        internal static void RunOnModsInit(orig_OnModsInit orig, global::RainWorld self) { if (OnModsInit == null) orig(self); else OnModsInit(orig, self); }
    }

    public static class RainWorldGame
    {
        public delegate void orig_GoToDeathScreen(global::RainWorldGame self);
        public delegate void hook_GoToDeathScreen(orig_GoToDeathScreen orig, global::RainWorldGame self);
        public static event hook_GoToDeathScreen GoToDeathScreen;
        internal static void RunGoToDeathScreen(orig_GoToDeathScreen orig, global::RainWorldGame self) { if (GoToDeathScreen == null) orig(self); else GoToDeathScreen(orig, self); }

        public delegate void orig_ExitToMenu(global::RainWorldGame self);
        public delegate void hook_ExitToMenu(orig_ExitToMenu orig, global::RainWorldGame self);
        public static event hook_ExitToMenu ExitToMenu;
        internal static void RunExitToMenu(orig_ExitToMenu orig, global::RainWorldGame self) { if (ExitToMenu == null) orig(self); else ExitToMenu(orig, self); }

        public delegate void orig_CommunicateWithUpcomingProcess(global::RainWorldGame self, global::MainLoopProcess nextProcess);
        public delegate void hook_CommunicateWithUpcomingProcess(orig_CommunicateWithUpcomingProcess orig, global::RainWorldGame self, global::MainLoopProcess nextProcess);
        public static event hook_CommunicateWithUpcomingProcess CommunicateWithUpcomingProcess;
        internal static void RunCommunicateWithUpcomingProcess(orig_CommunicateWithUpcomingProcess orig, global::RainWorldGame self, global::MainLoopProcess nextProcess) { if (CommunicateWithUpcomingProcess == null) orig(self, nextProcess); else CommunicateWithUpcomingProcess(orig, self, nextProcess); }
    }

    public static class GameSession
    {
        public delegate void orig_AddPlayer(global::GameSession self, global::AbstractCreature player);
        public delegate void hook_AddPlayer(orig_AddPlayer orig, global::GameSession self, global::AbstractCreature player);
        public static event hook_AddPlayer AddPlayer;
        internal static void RunAddPlayer(orig_AddPlayer orig, global::GameSession self, global::AbstractCreature player) { if (AddPlayer == null) orig(self, player); else AddPlayer(orig, self, player); }
    }

    public static class StoryGameSession
    {
        public delegate void orig_PlaceKarmaFlowerOnDeathSpot(global::StoryGameSession self);
        public delegate void hook_PlaceKarmaFlowerOnDeathSpot(orig_PlaceKarmaFlowerOnDeathSpot orig, global::StoryGameSession self);
        public static event hook_PlaceKarmaFlowerOnDeathSpot PlaceKarmaFlowerOnDeathSpot;
        internal static void RunPlaceKarmaFlowerOnDeathSpot(orig_PlaceKarmaFlowerOnDeathSpot orig, global::StoryGameSession self) { if (PlaceKarmaFlowerOnDeathSpot == null) orig(self); else PlaceKarmaFlowerOnDeathSpot(orig, self); }
    }

    public static class SaveState
    {
        public delegate void orig_ctor(global::SaveState self, global::SlugcatStats.Name saveStateNumber, global::PlayerProgression progression);
        public delegate void hook_ctor(orig_ctor orig, global::SaveState self, global::SlugcatStats.Name saveStateNumber, global::PlayerProgression progression);
        public static event hook_ctor ctor;
        internal static void Runctor(orig_ctor orig, global::SaveState self, global::SlugcatStats.Name saveStateNumber, global::PlayerProgression progression) { if (ctor == null) orig(self, saveStateNumber, progression); else ctor(orig, self, saveStateNumber, progression); }

        public delegate void orig_LoadGame(global::SaveState self, string str, global::RainWorldGame game);
        public delegate void hook_LoadGame(orig_LoadGame orig, global::SaveState self, string str, global::RainWorldGame game);
        public static event hook_LoadGame LoadGame;
        internal static void RunLoadGame(orig_LoadGame orig, global::SaveState self, string str, global::RainWorldGame game) { if (LoadGame == null) orig(self, str, game); else LoadGame(orig, self, str, game); }

        public delegate void orig_SessionEnded(global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished);
        public delegate void hook_SessionEnded(orig_SessionEnded orig, global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished);
        public static event hook_SessionEnded SessionEnded;
        internal static void RunSessionEnded(orig_SessionEnded orig, global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished) { if (SessionEnded == null) orig(self, game, survived, newMalnourished); else SessionEnded(orig, self, game, survived, newMalnourished); }

        public delegate void orig_IncreaseKarmaCapOneStep(global::SaveState self);
        public delegate void hook_IncreaseKarmaCapOneStep(orig_IncreaseKarmaCapOneStep orig, global::SaveState self);
        public static event hook_IncreaseKarmaCapOneStep IncreaseKarmaCapOneStep;
        internal static void RunIncreaseKarmaCapOneStep(orig_IncreaseKarmaCapOneStep orig, global::SaveState self) { if (IncreaseKarmaCapOneStep == null) orig(self); else IncreaseKarmaCapOneStep(orig, self); }

        public delegate void orig_ApplyCustomEndGame(global::SaveState self, global::RainWorldGame game, bool addFiveCycles);
        public delegate void hook_ApplyCustomEndGame(orig_ApplyCustomEndGame orig, global::SaveState self, global::RainWorldGame game, bool addFiveCycles);
        public static event hook_ApplyCustomEndGame ApplyCustomEndGame;
        internal static void RunApplyCustomEndGame(orig_ApplyCustomEndGame orig, global::SaveState self, global::RainWorldGame game, bool addFiveCycles) { if (ApplyCustomEndGame == null) orig(self, game, addFiveCycles); else ApplyCustomEndGame(orig, self, game, addFiveCycles); }
    }

    public static class DeathPersistentSaveData
    {
        public delegate string orig_SaveToString(global::DeathPersistentSaveData self, bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit);
        public delegate string hook_SaveToString(orig_SaveToString orig, global::DeathPersistentSaveData self, bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit);
        public static event hook_SaveToString SaveToString;
        /// <summary>
        /// With several handlers, only the last one's string is returned here. In MonoMod, each
        /// hook receives the next hook's result through orig.
        /// </summary>
        internal static string RunSaveToString(orig_SaveToString orig, global::DeathPersistentSaveData self, bool saveAsIfPlayerDied, bool saveAsIfPlayerQuit) => SaveToString == null ? orig(self, saveAsIfPlayerDied, saveAsIfPlayerQuit) : SaveToString(orig, self, saveAsIfPlayerDied, saveAsIfPlayerQuit);
    }

    public static class PlayerProgression
    {
        public delegate bool orig_SaveToDisk(global::PlayerProgression self, bool saveCurrentState, bool saveMaps, bool saveMiscProg);
        public delegate bool hook_SaveToDisk(orig_SaveToDisk orig, global::PlayerProgression self, bool saveCurrentState, bool saveMaps, bool saveMiscProg);
        public static event hook_SaveToDisk SaveToDisk;
        internal static bool RunSaveToDisk(orig_SaveToDisk orig, global::PlayerProgression self, bool saveCurrentState, bool saveMaps, bool saveMiscProg) => SaveToDisk == null ? orig(self, saveCurrentState, saveMaps, saveMiscProg) : SaveToDisk(orig, self, saveCurrentState, saveMaps, saveMiscProg);

        public delegate string[] orig_GetProgLinesFromMemory(global::PlayerProgression self);
        public delegate string[] hook_GetProgLinesFromMemory(orig_GetProgLinesFromMemory orig, global::PlayerProgression self);
        public static event hook_GetProgLinesFromMemory GetProgLinesFromMemory;
        internal static string[] RunGetProgLinesFromMemory(orig_GetProgLinesFromMemory orig, global::PlayerProgression self) => GetProgLinesFromMemory == null ? orig(self) : GetProgLinesFromMemory(orig, self);

        public delegate bool orig_SaveProgressionAndDeathPersistentDataOfCurrentState(global::PlayerProgression self, bool saveAsDeath, bool saveAsQuit);
        public delegate bool hook_SaveProgressionAndDeathPersistentDataOfCurrentState(orig_SaveProgressionAndDeathPersistentDataOfCurrentState orig, global::PlayerProgression self, bool saveAsDeath, bool saveAsQuit);
        public static event hook_SaveProgressionAndDeathPersistentDataOfCurrentState SaveProgressionAndDeathPersistentDataOfCurrentState;
        internal static bool RunSaveProgressionAndDeathPersistentDataOfCurrentState(orig_SaveProgressionAndDeathPersistentDataOfCurrentState orig, global::PlayerProgression self, bool saveAsDeath, bool saveAsQuit) => SaveProgressionAndDeathPersistentDataOfCurrentState == null ? orig(self, saveAsDeath, saveAsQuit) : SaveProgressionAndDeathPersistentDataOfCurrentState(orig, self, saveAsDeath, saveAsQuit);
    }

    public static class RegionState
    {
        public delegate void orig_AdaptWorldToRegionState(global::RegionState self);
        public delegate void hook_AdaptWorldToRegionState(orig_AdaptWorldToRegionState orig, global::RegionState self);
        public static event hook_AdaptWorldToRegionState AdaptWorldToRegionState;
        internal static void RunAdaptWorldToRegionState(orig_AdaptWorldToRegionState orig, global::RegionState self) { if (AdaptWorldToRegionState == null) orig(self); else AdaptWorldToRegionState(orig, self); }
    }

    public static class Player
    {
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;
        internal static void RunUpdate(orig_Update orig, global::Player self, bool eu) { if (Update == null) orig(self, eu); else Update(orig, self, eu); }

        public delegate void orig_Die(global::Player self);
        public delegate void hook_Die(orig_Die orig, global::Player self);
        public static event hook_Die Die;
        internal static void RunDie(orig_Die orig, global::Player self) { if (Die == null) orig(self); else Die(orig, self); }
    }

    public static class KarmaFlower
    {
        public delegate void orig_BitByPlayer(global::KarmaFlower self, global::Creature.Grasp grasp, bool eu);
        public delegate void hook_BitByPlayer(orig_BitByPlayer orig, global::KarmaFlower self, global::Creature.Grasp grasp, bool eu);
        public static event hook_BitByPlayer BitByPlayer;
        internal static void RunBitByPlayer(orig_BitByPlayer orig, global::KarmaFlower self, global::Creature.Grasp grasp, bool eu) { if (BitByPlayer == null) orig(self, grasp, eu); else BitByPlayer(orig, self, grasp, eu); }
    }

    public static class SSOracleBehavior
    {
        public delegate void orig_Update(global::SSOracleBehavior self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::SSOracleBehavior self, bool eu);
        public static event hook_Update Update;
        internal static void RunUpdate(orig_Update orig, global::SSOracleBehavior self, bool eu) { if (Update == null) orig(self, eu); else Update(orig, self, eu); }
    }
}

namespace On.HUD
{
    public static class Map
    {
        public delegate void orig_ctor(global::HUD.Map self, global::HUD.HUD hud, global::HUD.Map.MapData mapData);
        public delegate void hook_ctor(orig_ctor orig, global::HUD.Map self, global::HUD.HUD hud, global::HUD.Map.MapData mapData);
        public static event hook_ctor ctor;
        internal static void Runctor(orig_ctor orig, global::HUD.Map self, global::HUD.HUD hud, global::HUD.Map.MapData mapData) { if (ctor == null) orig(self, hud, mapData); else ctor(orig, self, hud, mapData); }
    }
}

namespace On.Menu
{
    public static class KarmaLadder
    {
        public delegate void orig_ctor(global::Menu.KarmaLadder self, global::Menu.Menu menu, global::Menu.MenuObject owner, Vector2 pos, global::HUD.HUD hud, IntVector2 displayKarma, bool reinforced);
        public delegate void hook_ctor(orig_ctor orig, global::Menu.KarmaLadder self, global::Menu.Menu menu, global::Menu.MenuObject owner, Vector2 pos, global::HUD.HUD hud, IntVector2 displayKarma, bool reinforced);
        public static event hook_ctor ctor;
        internal static void Runctor(orig_ctor orig, global::Menu.KarmaLadder self, global::Menu.Menu menu, global::Menu.MenuObject owner, Vector2 pos, global::HUD.HUD hud, IntVector2 displayKarma, bool reinforced) { if (ctor == null) orig(self, menu, owner, pos, hud, displayKarma, reinforced); else ctor(orig, self, menu, owner, pos, hud, displayKarma, reinforced); }

        public delegate void orig_GoToKarma(global::Menu.KarmaLadder self, int newGoalKarma, bool displayMetersOnRest);
        public delegate void hook_GoToKarma(orig_GoToKarma orig, global::Menu.KarmaLadder self, int newGoalKarma, bool displayMetersOnRest);
        public static event hook_GoToKarma GoToKarma;
        internal static void RunGoToKarma(orig_GoToKarma orig, global::Menu.KarmaLadder self, int newGoalKarma, bool displayMetersOnRest) { if (GoToKarma == null) orig(self, newGoalKarma, displayMetersOnRest); else GoToKarma(orig, self, newGoalKarma, displayMetersOnRest); }
    }

    public static class KarmaLadderScreen
    {
        public delegate void orig_StartGame(global::Menu.KarmaLadderScreen self);
        public delegate void hook_StartGame(orig_StartGame orig, global::Menu.KarmaLadderScreen self);
        public static event hook_StartGame StartGame;
        internal static void RunStartGame(orig_StartGame orig, global::Menu.KarmaLadderScreen self) { if (StartGame == null) orig(self); else StartGame(orig, self); }
    }

    public static class GhostEncounterScreen
    {
        public delegate void orig_ctor(global::Menu.GhostEncounterScreen self, global::ProcessManager manager, global::ProcessManager.ProcessID ID);
        public delegate void hook_ctor(orig_ctor orig, global::Menu.GhostEncounterScreen self, global::ProcessManager manager, global::ProcessManager.ProcessID ID);
        public static event hook_ctor ctor;
        internal static void Runctor(orig_ctor orig, global::Menu.GhostEncounterScreen self, global::ProcessManager manager, global::ProcessManager.ProcessID ID) { if (ctor == null) orig(self, manager, ID); else ctor(orig, self, manager, ID); }
    }
}

namespace On.JollyCoop.JollyHUD
{
    public static class JollyPlayerSpecificHud
    {
        public static class JollyPlayerArrow
        {
            public delegate void orig_ctor(global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud jollyHud);
            public delegate void hook_ctor(orig_ctor orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud jollyHud);
            public static event hook_ctor ctor;
            internal static void Runctor(orig_ctor orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud jollyHud) { if (ctor == null) orig(self, jollyHud); else ctor(orig, self, jollyHud); }

            public delegate void orig_Draw(global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self, float timeStacker);
            public delegate void hook_Draw(orig_Draw orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self, float timeStacker);
            public static event hook_Draw Draw;
            internal static void RunDraw(orig_Draw orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self, float timeStacker) { if (Draw == null) orig(self, timeStacker); else Draw(orig, self, timeStacker); }

            public delegate void orig_Update(global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self);
            public delegate void hook_Update(orig_Update orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self);
            public static event hook_Update Update;
            internal static void RunUpdate(orig_Update orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self) { if (Update == null) orig(self); else Update(orig, self); }

            public delegate void orig_ClearSprites(global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self);
            public delegate void hook_ClearSprites(orig_ClearSprites orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self);
            public static event hook_ClearSprites ClearSprites;
            internal static void RunClearSprites(orig_ClearSprites orig, global::JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow self) { if (ClearSprites == null) orig(self); else ClearSprites(orig, self); }
        }
    }
}
