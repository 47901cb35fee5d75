// Stand-in for the game's own assembly (namespaces HUD, Menu, JollyCoop, MoreSlugcats, Expedition):
// the HUD, the co-op player arrows, the karma screens and the DLC values. Nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine;
using RWCustom;

namespace HUD
{
    public class HUD
    {
        public List<FadeCircle> fadeCircles = new();
        public FContainer[] fContainers = [new(), new()];

        /// <summary>
        /// Plays nothing in this stub, unlike the game's HUD, which plays the sound.
        /// </summary>
        public void PlaySound(SoundID soundID)
        {
        }
    }

    public class HUDCircle
    {
        public Vector2 pos;
    }

    public class FadeCircle
    {
        public HUDCircle circle = new();

        /// <summary>
        /// This stub keeps only pos and ignores rad, thickness, speed, lifeTime, startThickness and
        /// container, unlike the game's FadeCircle, which uses them to draw and fade its ring.
        /// </summary>
        public FadeCircle(HUD hud, float rad, float thickness, float speed, float lifeTime, float startThickness, Vector2 pos, FContainer container)
        {
            circle.pos = pos;
        }
    }

    public static class KarmaMeter
    {
        public static string KarmaSymbolSprite(bool small, IntVector2 k) => (small ? "smallKarma" : "karma") + k.x + "-" + k.y;
    }

    public class Map
    {
        public class MapData
        {
        }

        public class MapObject
        {
        }

        public class FlowerMarker : MapObject
        {
            public int room;
            public Vector2 inRoomPos;

            public FlowerMarker(Map map, int room, Vector2 inRoomPos)
            {
                this.room = room;
                this.inRoomPos = inRoomPos;
            }
        }

        public List<MapObject> mapObjects = new();

        public Map(HUD hud, MapData mapData) => On.HUD.Map.Runctor((self, h, data) => { }, this, hud, mapData);
    }
}

namespace Menu
{
    public class Menu : MainLoopProcess
    {
        public Menu(ProcessManager manager, ProcessManager.ProcessID ID) : base(manager, ID) { }
    }

    // A menu object's Update and GrafUpdate run those of its subObjects.
    public class MenuObject
    {
        public Menu menu;
        public List<MenuObject> subObjects = new();

        /// <summary>
        /// The owner argument is dropped in this stub, unlike the game's MenuObject, which keeps it
        /// as its owner.
        /// </summary>
        public MenuObject(Menu menu, MenuObject owner)
        {
            this.menu = menu;
        }

        public virtual void Update()
        {
            for (int i = 0; i < subObjects.Count; i++)
            {
                subObjects[i].Update();
            }
        }

        public virtual void GrafUpdate(float timeStacker)
        {
            for (int i = 0; i < subObjects.Count; i++)
            {
                subObjects[i].GrafUpdate(timeStacker);
            }
        }
    }

    public class PositionedMenuObject : MenuObject
    {
        public PositionedMenuObject(Menu menu, MenuObject owner, Vector2 pos) : base(menu, owner) { }
    }

    public class KarmaLadder : PositionedMenuObject
    {
        public IntVector2 displayKarma;
        public int moveToKarma;
        public bool displayMetersOnRest;
        public bool karmaIncreasing;
        public bool cappedMovement;
        public bool movementShown;
        public int showEndGameMetersCounter;
        public bool startedAnimating;

        public KarmaLadder(Menu menu, MenuObject owner, Vector2 pos, HUD.HUD hud, IntVector2 displayKarma, bool reinforced) : base(menu, owner, pos)
        {
            On.Menu.KarmaLadder.Runctor((self, m, o, p, h, karma, r) => self.displayKarma = karma, this, menu, owner, pos, hud, displayKarma, reinforced);
        }

        public void GoToKarma(int newGoalKarma, bool displayMetersOnRest) => On.Menu.KarmaLadder.RunGoToKarma((self, goal, meters) =>
        {
            self.moveToKarma = goal;
            self.displayMetersOnRest = meters;
            self.karmaIncreasing = goal > self.displayKarma.x;
            self.startedAnimating = true;
        }, this, newGoalKarma, displayMetersOnRest);
    }

    // The sleep, death and ghost screens: the game hands it the karma, and it builds its ladder.
    public class KarmaLadderScreen : Menu
    {
        public FContainer[] ladderContainers = [new(), new(), new()];
        public int preGhostEncounterKarmaCap;
        public KarmaLadder karmaLadder;

        public KarmaLadderScreen(ProcessManager manager, ProcessManager.ProcessID ID) : base(manager, ID) { }

        internal void GetDataFromGame(IntVector2 karma, bool reinforced)
        {
            karmaLadder = new KarmaLadder(this, null, new Vector2(683f, 384f), new HUD.HUD(), karma, reinforced);
            karmaLadder.GoToKarma(karma.x, true);
        }

        public void StartGame() => On.Menu.KarmaLadderScreen.RunStartGame(self => { }, this);
    }

    public class GhostEncounterScreen : KarmaLadderScreen
    {
        public GhostEncounterScreen(ProcessManager manager, ProcessManager.ProcessID ID) : base(manager, ID)
        {
            On.Menu.GhostEncounterScreen.Runctor((self, m, id) => { }, this, manager, ID);
        }
    }

    public class DreamScreen : Menu
    {
        private DreamScreen() : base(null, null) { }
    }

    public class SlideShow : Menu
    {
        private SlideShow() : base(null, null) { }
    }

    public class EndCredits : Menu
    {
        private EndCredits() : base(null, null) { }
    }

    public class SlugcatSelectMenu
    {
        public class SaveGameData
        {
        }

        /// <summary>
        /// This stub returns a new, empty object whatever the save holds, unlike the game, which
        /// reads the slugcat's save and gives null when there is none.
        /// </summary>
        public static SaveGameData MineForSaveData(ProcessManager manager, SlugcatStats.Name slugcat) => new();
    }
}

namespace Menu.Remix.MixedUI
{
    public class OptionInterface
    {
    }
}

namespace JollyCoop.JollyHUD
{
    // One player's part of the co-op HUD; it makes that player's arrow.
    public class JollyPlayerSpecificHud
    {
        public HUD.HUD hud;
        public FContainer fContainer;
        public AbstractCreature abstractPlayer;
        public JollyPlayerArrow playerArrow;

        public JollyPlayerSpecificHud(HUD.HUD hud, FContainer fContainer, AbstractCreature abstractPlayer)
        {
            this.hud = hud;
            this.fContainer = fContainer;
            this.abstractPlayer = abstractPlayer;
            playerArrow = new JollyPlayerArrow(this);
        }

        public Player RealizedPlayer => abstractPlayer.realizedCreature as Player;

        // Points at its player from above, fading in while shown.
        public class JollyPlayerArrow
        {
            public JollyPlayerSpecificHud jollyHud;
            public Vector2 bodyPos;
            public Vector2 lastBodyPos;
            public Vector2 targetPos;
            public Vector2 lastTargetPos;
            public float alpha;
            public float lastAlpha;
            public int shortcutWaitTime;
            public bool hide;

            public JollyPlayerArrow(JollyPlayerSpecificHud jollyHud) => On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.Runctor((self, h) => self.jollyHud = h, this, jollyHud);

            public PlayerState PlayerState => jollyHud.abstractPlayer.state as PlayerState;

            // Keeps a point 30 units inside a 1366 by 768 screen.
            public Vector2 ClampScreenEdge(Vector2 pos) => new(Math.Clamp(pos.x, 30f, 1336f), Math.Clamp(pos.y, 30f, 738f));

            public void Update() => On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.RunUpdate(self =>
            {
                self.lastBodyPos = self.bodyPos;
                self.lastTargetPos = self.targetPos;
                self.lastAlpha = self.alpha;
                self.bodyPos = self.jollyHud.RealizedPlayer.mainBodyChunk.pos;
                self.targetPos = self.bodyPos + new Vector2(0f, 20f);
                self.alpha = Mathf.Lerp(self.alpha, self.hide ? 0f : 1f, 0.1f);
            }, this);

            public void Draw(float timeStacker) => On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.RunDraw((self, t) => { }, this, timeStacker);

            public void ClearSprites() => On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.RunClearSprites(self => { }, this);
        }
    }
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Spear = new("Spear");
            public static readonly SlugcatStats.Name Gourmand = new("Gourmand");
            public static readonly SlugcatStats.Name Artificer = new("Artificer");
        }

        public static class ProcessID
        {
            public static readonly ProcessManager.ProcessID KarmaToMinScreen = new("KarmaToMinScreen");
            public static readonly ProcessManager.ProcessID VengeanceGhostScreen = new("VengeanceGhostScreen");
        }
    }

    public class ScribbleDreamScreen : Menu.Menu
    {
        private ScribbleDreamScreen() : base(null, null) { }
    }

    public class ScribbleDreamScreenOld : Menu.Menu
    {
        private ScribbleDreamScreenOld() : base(null, null) { }
    }
}

namespace Expedition
{
    public static class ExpeditionGame
    {
        public static int tempKarma;
        public static bool tempReinforce;
        public static List<string> activeUnlocks = new();
        public static Menu.SlugcatSelectMenu.SaveGameData runData;
    }

    public static class ExpeditionData
    {
        public static SlugcatStats.Name slugcatPlayer;
    }

    public static class ExpeditionEnums
    {
        public static class ProcessID
        {
            public static readonly ProcessManager.ProcessID ExpeditionGameOver = new("ExpeditionGameOver");
        }
    }
}
