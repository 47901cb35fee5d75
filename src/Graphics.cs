/*
 * Adds a per-player karma display on top of the co-op HUD and the karma ladder screen. The four
 * arrow hooks give each player arrow a karma symbol and a reinforcement ring: the constructor
 * creates and registers them, Update moves them and plays the reinforcement animation, Draw places
 * and fades them, and ClearSprites removes them. On the ladder screen, KarmaLadderHook builds one
 * MiniKarmaLadder per player. GoToKarmaHook then starts a chain through StartLadder in which each
 * mini ladder calls back when it settles. After the last one, the main ladder moves to
 * main.currentAVG.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HUD;
using Menu;
using JollyCoop.JollyHUD;
using RWCustom;
using UnityEngine;

namespace Individual_Karma
{
    public class Graphics
    {
        /// <summary>
        /// Source of the per-player data (karma, reinforcement flags, start karma, deaths) and the
        /// averaged karma values used by both the arrows and the ladders.
        /// </summary>
        private IndividualKarmaMain main;

        /// <summary>
        /// While true, a player at karma 0 without reinforcement flashes red on the arrow, and
        /// every mini ladder flashes its karma 0 symbol.
        /// </summary>
        public bool expeditionMode = false;

        /// <summary>
        /// Live arrows, kept so AnimateKarmaReinforcement can find a player's arrow by player
        /// number.
        /// </summary>
        private List<JollyPlayerSpecificHud.JollyPlayerArrow> arrows = new List<JollyPlayerSpecificHud.JollyPlayerArrow>();
        /// <summary>
        /// Mini ladders of the current ladder screen, in player order; StartLadder indexes into
        /// this list.
        /// </summary>
        private List<MiniKarmaLadder> ladders = new List<MiniKarmaLadder>();

        /// <summary>
        /// Goal and meter flag handed to GoToKarma, held until the mini-ladder chain reaches the
        /// main ladder.
        /// </summary>
        int newkarma = 0;
        bool displaymeters = false;

        public Graphics(IndividualKarmaMain main)
        {
            this.main = main;
        }

        public void ArrowHook(On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.orig_ctor orig, JollyPlayerSpecificHud.JollyPlayerArrow self, JollyPlayerSpecificHud jollyHud)
        {
            orig(self, jollyHud);

            // The symbol sprite is chosen from this player's karma and the realized player's karma
            // cap.
            self.GetData().PlayerKarma = new FSprite(Futile.atlasManager.GetElementWithName(HUD.KarmaMeter.KarmaSymbolSprite(true, new IntVector2(main.playerdata[jollyHud.RealizedPlayer.playerState.playerNumber].karma, jollyHud.RealizedPlayer.KarmaCap))));
            self.GetData().PlayerRing = new FSprite("smallKarmaRingReinforced");

            self.GetData().colorDir = true;
            self.GetData().reinforceAnimation = -1;
            self.GetData().forceVisibleCounter = 0;
            self.GetData().RingSubtract = 0;
            self.GetData().lastSubtract = self.GetData().RingSubtract;

            jollyHud.fContainer.AddChild(self.GetData().PlayerKarma);
            jollyHud.fContainer.AddChild(self.GetData().PlayerRing);

            // The karma display sits 80 units above the arrow's target position; lastpos starts
            // equal to it so the first interpolation does not jump.
            self.GetData().pos = self.targetPos + new Vector2(0f, 80f);
            self.GetData().lastpos = self.GetData().pos;
            // Radius 11.25 is the resting size; Draw divides by 22.5, so the sprites start at
            // scale 0.5.
            self.GetData().rad = 11.25f;
            self.GetData().lastrad = self.GetData().rad;
            // A fade of 0.5 keeps rad at 11.25 through the LerpMap in Update (the 0 to 0.15 input
            // range maps onto 8.5 to 11.25).
            self.GetData().fade = 0.5f;

            // The Contains check keeps a re-run constructor from registering the same arrow twice.
            if (!arrows.Contains(self)) arrows.Add(self);
        }

        public void ArrowDrawHook(On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.orig_Draw orig, JollyPlayerSpecificHud.JollyPlayerArrow self, float timeStacker)
        {
            orig(self, timeStacker);

            // Body and target positions are both interpolated by timeStacker and lifted 40 units,
            // then clamped to the screen edge.
            Vector2 pos = Vector2.Lerp(self.lastBodyPos, self.bodyPos, timeStacker) + new Vector2(0.01f, 40);
            Vector2 target = Vector2.Lerp(self.lastTargetPos, self.targetPos, timeStacker) + new Vector2(0.01f, 40);

            pos = self.ClampScreenEdge(pos);
            target = self.ClampScreenEdge(target);

            // Scale follows the interpolated radius over 22.5: rad 11.25 gives 0.5, and the
            // shrunken 8.5 gives about 0.38.
            self.GetData().PlayerKarma.scale = Mathf.Lerp(self.GetData().lastrad, self.GetData().rad, timeStacker)/22.5f;
            self.GetData().PlayerRing.scale = Mathf.Lerp(self.GetData().lastrad, self.GetData().rad, timeStacker)/22.5f;

            // Negative alpha is floored at 0, then raised to the power 0.7, which lifts middle
            // values (0.5 becomes about 0.62).
            float alpha = Mathf.Pow(Mathf.Max(0f, Mathf.Lerp(self.lastAlpha, self.alpha, timeStacker)), 0.7f);

            // While the player waits in a shortcut and the arrow is not hidden, the display
            // targets full opacity.
            if (self.shortcutWaitTime > 0 && !self.hide)
            {
                alpha = 1f;
            }

            if (self.GetData().PlayerKarma != null)
            {
                self.GetData().PlayerKarma.x = pos.x;
                // X follows the player's body, but y follows the target plus another 40, so the
                // symbol sits 80 units above the interpolated target.
                self.GetData().PlayerKarma.y = target.y + 40f;
            }
            if (self.GetData().PlayerRing != null)
            {
                self.GetData().PlayerRing.x = pos.x;
                self.GetData().PlayerRing.y = target.y + 40f;
            }

            // Each frame the alpha eases 10% toward its goal: 1 while forceVisibleCounter runs,
            // otherwise the arrow's own alpha.
            self.GetData().PlayerKarma.alpha = self.GetData().forceVisibleCounter > 0 ? Mathf.Lerp(self.GetData().PlayerKarma.alpha, 1, 0.1f) :  Mathf.Lerp(self.GetData().PlayerKarma.alpha, alpha, 0.1f);
            // The ring shows only when this player's karma is reinforced and is 0 otherwise;
            // RingSubtract is taken off and the result floored at 0.
            self.GetData().PlayerRing.alpha = main.playerdata[self.PlayerState.playerNumber].reinforcedKarma ? self.GetData().forceVisibleCounter > 0 ? Mathf.Max(Mathf.Lerp(self.GetData().PlayerRing.alpha, 1, 0.1f) - self.GetData().RingSubtract, 0) : Mathf.Max(Mathf.Lerp(self.GetData().PlayerRing.alpha, alpha, 0.1f) - self.GetData().RingSubtract, 0) : 0;
        }

        public void ArrowClearHook(On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.orig_ClearSprites orig, JollyPlayerSpecificHud.JollyPlayerArrow self)
        {
            orig(self);
            // Both sprites leave their container, and the arrow is dropped from the list so later
            // reinforcement calls no longer reach it.
            self.GetData().PlayerKarma.RemoveFromContainer();
            self.GetData().PlayerRing.RemoveFromContainer();
            arrows.Remove(self);
        }

        public void ArrowUpdateHook(On.JollyCoop.JollyHUD.JollyPlayerSpecificHud.JollyPlayerArrow.orig_Update orig, JollyPlayerSpecificHud.JollyPlayerArrow self)
        {
            orig(self);

            // The previous pos, fade and rad are saved first so Draw can interpolate between this
            // tick and the last one.
            self.GetData().lastpos = self.GetData().pos;
            self.GetData().lastfade = self.GetData().fade;
            self.GetData().lastrad = self.GetData().rad;
            self.GetData().pos = self.targetPos + new Vector2(0f, 80f);


            // The flash changes only green and blue, 0.01 per tick, so red stays at 1. Going from
            // 1 down to 0.25 takes about 75 ticks, then the direction flips, and the same time is
            // spent climbing back to white.
            if (expeditionMode && main.playerdata[self.PlayerState.playerNumber].karma == 0 && !main.playerdata[self.PlayerState.playerNumber].reinforcedKarma)
            {
                if (self.GetData().colorDir)
                {
                    if (self.GetData().PlayerKarma.color.b <= 0.25f)
                    {
                        self.GetData().PlayerKarma.color = new Color(1f, 0.25f, 0.25f);
                        self.GetData().colorDir = false;
                    }
                    else
                        if (self.GetData().PlayerKarma.color.b > 0.25f)
                    {
                        self.GetData().PlayerKarma.color -= new Color(0f, 0.01f, 0.01f, 0f);
                    }
                }
                else
                    if (!self.GetData().colorDir)
                {
                    if (self.GetData().PlayerKarma.color.b >= 1f)
                    {
                        self.GetData().PlayerKarma.color = Color.white;
                        self.GetData().colorDir = true;
                    }
                    else
                        if (self.GetData().PlayerKarma.color.b < 1f)
                    {
                        self.GetData().PlayerKarma.color += new Color(0f, 0.01f, 0.01f, 0f);
                    }
                }
            }

            // -1 means idle; AnimateKarmaReinforcement sets 0 and each tick below adds one until
            // tick 135 resets it.
            if (self.GetData().reinforceAnimation > -1)
            {
                // Every fade circle on the HUD, not only this arrow's, is moved to the arrow's
                // display position.
                foreach (FadeCircle fadeCircle in self.jollyHud.hud.fadeCircles)
                {
                    fadeCircle.circle.pos = self.GetData().pos;
                }

                // The animation only runs while the player is not yet reinforced; tick 135 sets
                // the flag, which also stops this block.
                if (!main.playerdata[self.PlayerState.playerNumber].reinforcedKarma)
                {
                    // Each tick rad is first recomputed from fade (fade 0 gives 8.5, fade 0.15
                    // gives 11.25, curve exponent 1.3), and the phase steps below adjust it from
                    // there.
                    self.GetData().rad = Custom.LerpMap(self.GetData().fade, 0f, 0.15f, 8.5f, 11.25f, 1.3f);
                    // Keeps the display fully visible for at least 100 more ticks while animating.
                    self.GetData().forceVisibleCounter = Math.Max(self.GetData().forceVisibleCounter, 100);

                    // Timeline: tick 20 flicker sound, 104 small circle and contract sounds, 105
                    // to 129 contraction, 131 onward a bump, 135 completion.
                    self.GetData().reinforceAnimation++;
                    if (self.GetData().reinforceAnimation == 20)
                    {
                        self.jollyHud.hud.PlaySound(SoundID.HUD_Karma_Reinforce_Flicker);
                    }
                    if (self.GetData().reinforceAnimation > 20 && self.GetData().reinforceAnimation < 100)
                    {
                    }
                    else
                        if (self.GetData().reinforceAnimation == 104)
                    {
                        self.jollyHud.hud.fadeCircles.Add(new FadeCircle(self.jollyHud.hud, self.GetData().rad, 5.5f, 0.82f, 50f, 4f, self.GetData().pos, self.jollyHud.hud.fContainers[1]));
                        self.jollyHud.hud.PlaySound(SoundID.HUD_Karma_Reinforce_Small_Circle);
                        self.jollyHud.hud.PlaySound(SoundID.HUD_Karma_Reinforce_Contract);
                    }
                    else
                        if (self.GetData().reinforceAnimation > 104 && self.GetData().reinforceAnimation < 130)
                    {
                        // sin(pi*t) peaks at t = 0.5 (tick 117). There rad loses the full 2 units
                        // and fade dips to 0.5; both recover toward the end of the phase.
                        self.GetData().rad -= Mathf.Pow(Mathf.Sin(Mathf.InverseLerp(104f, 130f, self.GetData().reinforceAnimation) * Mathf.PI), 0.5f) * 2f;
                        self.GetData().fade = 1f - Mathf.Pow(Mathf.Sin(Mathf.InverseLerp(104f, 130f, self.GetData().reinforceAnimation) * Mathf.PI), 0.5f) * 0.5f;
                    }
                    else
                        if (self.GetData().reinforceAnimation > 130)
                    {
                        self.GetData().fade = 1f;
                        // t^0.2 rises fast: at tick 131, t = 0.1 gives 0.1^0.2 ≈ 0.63, and
                        // sin(0.63*pi) * 5 adds about 4.6 to rad.
                        self.GetData().rad += Mathf.Sin(Mathf.Pow(Mathf.InverseLerp(130f, 140f, self.GetData().reinforceAnimation), 0.2f) * Mathf.PI) * 5f;

                        if (self.GetData().reinforceAnimation == 134)
                        {
                        }
                        else
                            if (self.GetData().reinforceAnimation == 135)
                        {
                            // Marks the player as reinforced and as having been reinforced; the
                            // mini ladders later read both flags.
                            main.playerdata[self.PlayerState.playerNumber].reinforcedKarma = true;
                            main.playerdata[self.PlayerState.playerNumber].wasReinforced = true;
                            self.jollyHud.hud.fadeCircles.Add(new FadeCircle(self.jollyHud.hud, self.GetData().rad, 8f, 0.92f, 100f, 8f, self.GetData().pos, self.jollyHud.hud.fContainers[1]));
                            self.jollyHud.hud.PlaySound(SoundID.HUD_Karma_Reinforce_Bump);
                            // The radius goes back to rest, and the counter to -1, so the
                            // animation is idle again.
                            self.GetData().rad = 11.25f;

                            self.GetData().reinforceAnimation = -1;
                        }
                    }

                }
            }



            // Counts down once per tick; Draw stops forcing full opacity when it reaches 0.
            if (self.GetData().forceVisibleCounter > 0)
            {
                self.GetData().forceVisibleCounter--;
            }
        }

        /// <summary>
        /// Starts the reinforcement animation on every registered arrow whose player number
        /// matches.
        /// </summary>
        public void AnimateKarmaReinforcement(int playernum)
        {
            foreach (JollyPlayerSpecificHud.JollyPlayerArrow arrow in arrows)
            {
                if (arrow.PlayerState.playerNumber == playernum) arrow.GetData().reinforceAnimation = 0;
            }
        }

        public void KarmaLadderHook(On.Menu.KarmaLadder.orig_ctor orig, KarmaLadder self, Menu.Menu menu, MenuObject owner, Vector2 pos, HUD.HUD hud, IntVector2 displayKarma, bool reinforced)
        {
            // A new ladder screen discards the previous mini ladders and the pending goal.
            ladders.Clear();
            newkarma = 0;
            displaymeters = false;

            // The main ladder is built showing the previous average karma under the current cap,
            // not the value passed in.
            displayKarma = new IntVector2(main.prevAVG, main.CurrentCap);

            orig(self, menu, owner, pos, hud, displayKarma, reinforced);

            for (int i = 0; i < main.playercount; i++)
            {
                // Mini ladders sit 200 below and 200 right of the main ladder, 50 apart (player 2
                // at pos.x + 300). Each starts at that player's start karma under the shared cap.
                MiniKarmaLadder miniKarmaLadder = new MiniKarmaLadder(menu, self, new Vector2(pos.x + 200f + 50 * i, pos.y - 200f), hud, new IntVector2(main.playerdata[i].startKarma, displayKarma.y), main.playerdata[i].wasReinforced, main.playerdata[i].reinforcedKarma, i, this, main.playerdata[i].playerDied);
                ladders.Add(miniKarmaLadder);
                // Adding it to subObjects lets the menu update and draw it with the main ladder.
                self.subObjects.Add(miniKarmaLadder);
            }
        }

        /// <summary>
        /// The original GoToKarma is not called; the main ladder moves only when activateLadder
        /// runs at the end of the chain.
        /// </summary>
        public void GoToKarmaHook(On.Menu.KarmaLadder.orig_GoToKarma orig, KarmaLadder self, int newGoalKarma, bool displayMetersOnRest)
        {
            newkarma = newGoalKarma;
            displaymeters = displayMetersOnRest;

            // -1 starts the chain at the first mini ladder.
            StartLadder(-1, self);
        }

        public void activateLadder(KarmaLadder ladder, int newGoalKarma, bool displayMetersOnRest)
        {
            ladder.displayMetersOnRest = displayMetersOnRest;
            // The target is always main.currentAVG. Example: shown (3, cap 5) with average 6 gives
            // karmaIncreasing true and cappedMovement true.
            ladder.moveToKarma = main.currentAVG;
            ladder.karmaIncreasing = (ladder.moveToKarma > ladder.displayKarma.x);
            ladder.cappedMovement = (ladder.moveToKarma < 0 || ladder.moveToKarma > ladder.displayKarma.y);
            // When the karma does not change and meters were requested, the movement counts as
            // already shown and the meters start at once with counter 85.
            if (displayMetersOnRest && ladder.displayKarma.x == main.currentAVG)
            {
                ladder.movementShown = true;
                ladder.showEndGameMetersCounter = 85;
            }
            ladder.startedAnimating = true;
        }

        /// <summary>
        /// Chain step: -1 starts ladder 0, and an in-range index starts that ladder. Anything past
        /// the end, or an empty list, animates the main ladder. With two players: -1 runs ladder 0,
        /// which calls 1, which calls 2, which goes to activateLadder.
        /// </summary>
        public void StartLadder(int num, KarmaLadder ladder)
        {
            main.WriteToLog("Starting Ladder");
            int count = ladders.Count;
            main.WriteToLog("Count = " + count.ToString());
            main.WriteToLog("num = " + num.ToString());
            if (num == -1 && count > 0)
            {
                main.WriteToLog("num == -1");
                // Ladder i is sent to player i's current karma.
                ladders[0].GoToKarma(main.playerdata[0].karma);
            }
            else
                if (num >= 0 && count > num)
            {
                main.WriteToLog("got here");
                ladders[num].GoToKarma(main.playerdata[num].karma);
            }
            else
            {
                main.WriteToLog("animating");
                activateLadder(ladder, newkarma, displaymeters);
            }
        }

    }
}
