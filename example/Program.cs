// Does the host's part: loads the plug-in as BepInEx would and plays one co-op story cycle of two
// players through the stand-in game, then loads the next cycle from the saved string.
using System;
using System.Linq;
using Individual_Karma;
using JollyCoop.JollyHUD;
using Menu;
using UnityEngine;

// Enables the plug-in first, then builds RainWorld and runs OnModsInit, so any hooks it registers
// are already in place when the game's methods are called below.
IndividualKarmaMain plugin = new();
plugin.OnEnable();
RainWorld rainWorld = new();
// Set before OnModsInit, so co-op already counts as available when any OnModsInit hook runs.
ModManager.CoopAvailable = true;
rainWorld.OnModsInit();

ProcessManager manager = new();
PlayerProgression progression = new(rainWorld);
SaveState saveState = new(SlugcatStats.Name.White, progression);
RainWorldGame game = new(manager, saveState);
saveState.LoadGame("", game);

World world = new(game, 0, 1);
Room room = new(game, world.abstractRooms[0], 20, 10);
for (int x = 0; x < 20; x++)
{
    room.Tiles[x, 0].Solid = true;
}

HUD.HUD hud = new();
Player[] players = new Player[2];
JollyPlayerSpecificHud.JollyPlayerArrow[] arrows = new JollyPlayerSpecificHud.JollyPlayerArrow[2];
for (int i = 0; i < 2; i++)
{
    // Players stand 60 units apart: player 1 at x 100 and player 2 at x 160, both at y 30.
    AbstractCreature abstractPlayer = new(world, room.GetWorldCoordinate(new Vector2(100f + 60f * i, 30f)), new PlayerState(i));
    players[i] = new Player(abstractPlayer, room, new Vector2(100f + 60f * i, 30f), SlugcatStats.Name.White);
    game.session.AddPlayer(abstractPlayer);
    arrows[i] = new JollyPlayerSpecificHud(hud, hud.fContainers[1], abstractPlayer).playerArrow;
}

KarmaFlower flower = new(room, new Vector2(100f, 30f));
Creature.Grasp grasp = new(players[0], flower);
// Player 1's grasp bites the flower until it is slated for deletion; KarmaFlower decides how many
// bites that takes.
while (!flower.slatedForDeletion)
{
    flower.BitByPlayer(grasp, false);
}
int updates = 0;
// This loop never ends if player 1's reinforcedKarma is never set. Each pass updates and draws
// both arrows, and updates counts passes.
while (!plugin.playerdata[0].reinforcedKarma)
{
    updates++;
    foreach (JollyPlayerSpecificHud.JollyPlayerArrow arrow in arrows)
    {
        arrow.Update();
        arrow.Draw(1f);
    }
}
Console.WriteLine($"Player 1 ate a karma flower: reinforced after {updates} arrow updates");

players[1].Die();
// Ends the session as survived, so SaveState raises karma by one up to the cap and SaveToDisk
// writes the SAVE STATE line read back below. Without that line, First finds no match and throws.
saveState.SessionEnded(game, true, false);

KarmaLadderScreen screen = new(manager, ProcessManager.ProcessID.SleepScreen);
game.CommunicateWithUpcomingProcess(screen);
int frames = 0;
while (!screen.karmaLadder.startedAnimating)
{
    screen.karmaLadder.Update();
    screen.karmaLadder.GrafUpdate(0.5f);
    frames++;
}
Console.WriteLine($"Karma screen: the small ladders played for {frames} frames, then the shared ladder moved to {screen.karmaLadder.moveToKarma}");

for (int i = 0; i < 2; i++)
{
    Console.WriteLine($"Player {i + 1}: karma {plugin.playerdata[i].karma}, reinforced {plugin.playerdata[i].reinforcedKarma}");
}
Console.WriteLine($"Shared karma: {saveState.deathPersistentSaveData.karma}");
// Keeps the save-state string after its prefix. Its DEATHPERSISTENTSAVEDATA section comes first,
// followed by any unrecognized sections.
string saved = progression.GetProgLinesFromMemory().First(l => l.StartsWith("SAVE STATE<progDivB>")).Substring("SAVE STATE<progDivB>".Length);
Console.WriteLine($"Saved: {saved}");

screen.StartGame();
SaveState next = new(SlugcatStats.Name.White, progression);
// The fresh SaveState takes its values only from the saved string, and playerdata is printed again
// to show what loading that string leaves there.
next.LoadGame(saved, new RainWorldGame(manager, next));
for (int i = 0; i < 2; i++)
{
    Console.WriteLine($"Next cycle, player {i + 1}: karma {plugin.playerdata[i].karma}, reinforced {plugin.playerdata[i].reinforcedKarma}");
}
Console.WriteLine($"Next cycle, shared karma: {next.deathPersistentSaveData.karma}");
