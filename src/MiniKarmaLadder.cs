/*
 * Draws one player's half-scale karma column on the karma ladder screen: symbols for every level
 * up to the cap, a reinforcement ring, two side lines and black masks above and below the centre
 * slot. Graphics builds it, and GoToKarma sets a target. Update then steers scrollVel along one of
 * three paths: a bounce after a protected or karma 0 death, a bounce at the cap, or a normal move
 * to the target. GrafUpdate applies the velocity to the symbols. When it settles, it pulses and
 * calls graphics.StartLadder(num + 1) so the next ladder starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HUD;
using Menu;
using UnityEngine;
using RWCustom;

namespace Individual_Karma
{
    public class MiniKarmaLadder : PositionedMenuObject
    {
        /// <summary>
        /// Position in the ladder chain; num + 1 is passed to StartLadder on settling.
        /// </summary>
        public int num;

        public Vector2 pos;
        /// <summary>
        /// x is the shown karma level, y the cap; karmaSymbols[x] must exist, so x has to stay
        /// within 0 to y.
        /// </summary>
        public IntVector2 karma;
        public HUD.HUD hud;
        /// <summary>
        /// Current reinforcement, compared with reinforced (the state from the start of the cycle)
        /// to decide whether the ring fades out.
        /// </summary>
        public bool playerReinforced;
        public bool reinforced;
        public bool died;
        public bool colorDir;

        private Graphics graphics;

        public bool fadeReinforced = false;

        /// <summary>
        /// -1 means idle; a value of 0 or more makes Update drive the scroll.
        /// </summary>
        public int moveToKarma = -1;
        /// <summary>
        /// Set by GoToKarma; in the bounce paths it marks the outward half and is cleared at the
        /// 5-unit turn point.
        /// </summary>
        public bool dir;
        public float scrollVel;
        public int scroll;

        private FContainer[] containers
        {
            get
            {
                // Requires the menu to be a KarmaLadderScreen; another menu type would make this
                // null.
                return (menu as KarmaLadderScreen).ladderContainers;
            }
        }

        public List<FSprite> karmaSymbols;
        public FSprite reinforcedSprite;
        public FSprite karmaLineA;
        public FSprite karmaLineB;
        public FSprite karmaFadeSpriteA;
        public FSprite karmaPixelA;
        public FSprite karmaFadeSpriteB;
        public FSprite karmaPixelB;

        public Menu.MenuObject owner;

        public MiniKarmaLadder(Menu.Menu menu, Menu.MenuObject owner, Vector2 pos, HUD.HUD hud, IntVector2 karma, bool reinforced, bool playerReinforced, int num, Graphics graphics, bool died) : base(menu, owner, pos)
        {
            this.graphics = graphics;

            this.reinforced = reinforced;
            this.playerReinforced = playerReinforced;
            this.died = died;

            this.karma = karma;

            this.hud = hud;

            this.owner = owner;

            this.pos = pos;


            this.num = num;


            this.karmaSymbols = new List<FSprite>();
            // One symbol per level from 0 to the cap, so the list index equals the karma level.
            for (int k = 0; k < karma.y + 1; k++)
            {
                int cap = karma.y;
                // On the ghost screen, levels up to the pre-encounter cap use that cap to pick
                // their sprite.
                if (this.menu.ID == ProcessManager.ProcessID.GhostScreen && k <= ((KarmaLadderScreen)this.menu).preGhostEncounterKarmaCap)
                {
                    cap = ((KarmaLadderScreen)this.menu).preGhostEncounterKarmaCap;
                }
                this.karmaSymbols.Add(new FSprite(Futile.atlasManager.GetElementWithName(HUD.KarmaMeter.KarmaSymbolSprite(true, new IntVector2(k, cap)))));
                this.karmaSymbols[k].scale = 0.5f;
                this.karmaSymbols[k].x = pos.x;
                // Symbols are 25 apart with the current level at pos.y; with karma.x 2, level 0
                // sits 50 below and level 4 50 above.
                this.karmaSymbols[k].y = pos.y + 25 * (k - karma.x);
                this.containers[0].AddChild(this.karmaSymbols[k]);
            }

            this.reinforcedSprite = new FSprite("smallKarmaRingReinforced");
            // The ring shows only if the player started the cycle reinforced.
            this.reinforcedSprite.isVisible = reinforced;
            this.reinforcedSprite.scale = 0.5f;
            this.reinforcedSprite.x = pos.x;
            this.reinforcedSprite.y = pos.y;
            this.containers[0].AddChild(this.reinforcedSprite);

            this.karmaLineA = new FSprite("pixel");
            this.karmaLineA.scaleY = 100f;
            this.karmaLineA.y = pos.y;
            this.karmaLineA.x = pos.x - 17f;
            this.containers[0].AddChild(this.karmaLineA);

            this.karmaLineB = new FSprite("pixel");
            this.karmaLineB.scaleY = 100f;
            this.karmaLineB.y = pos.y;
            this.karmaLineB.x = pos.x + 17f;
            this.containers[0].AddChild(this.karmaLineB);

            // The masks go into the same container after the symbols, so they draw over them. A
            // flipped gradient starts 30 above centre, with a solid block from 29 up, 25 units per
            // cap level high. The lower pair mirrors this.
            this.karmaFadeSpriteA = new FSprite("LinearGradient200");
            this.karmaFadeSpriteA.rotation = 180f;
            this.karmaFadeSpriteA.color = Color.black;
            this.karmaFadeSpriteA.anchorY = 0f;
            this.karmaFadeSpriteA.scaleX = 45f;
            this.karmaFadeSpriteA.scaleY = 0.1f;
            this.karmaFadeSpriteA.x = pos.x;
            this.karmaFadeSpriteA.y = pos.y + 30f;
            this.containers[0].AddChild(this.karmaFadeSpriteA);

            this.karmaPixelA = new FSprite("pixel");
            this.karmaPixelA.color = Color.black;
            this.karmaPixelA.anchorY = 0f;
            this.karmaPixelA.scaleX = 45f;
            this.karmaPixelA.scaleY = 25 * karma.y;
            this.karmaPixelA.x = pos.x;
            this.karmaPixelA.y = pos.y + 29f;
            this.containers[0].AddChild(this.karmaPixelA);

            this.karmaFadeSpriteB = new FSprite("LinearGradient200");
            this.karmaFadeSpriteB.color = Color.black;
            this.karmaFadeSpriteB.anchorY = 0f;
            this.karmaFadeSpriteB.scaleX = 45f;
            this.karmaFadeSpriteB.scaleY = 0.1f;
            this.karmaFadeSpriteB.x = pos.x;
            this.karmaFadeSpriteB.y = pos.y - 30f;
            this.containers[0].AddChild(this.karmaFadeSpriteB);

            this.karmaPixelB = new FSprite("pixel");
            this.karmaPixelB.rotation = 180f;
            this.karmaPixelB.color = Color.black;
            this.karmaPixelB.anchorY = 0f;
            this.karmaPixelB.scaleX = 45f;
            this.karmaPixelB.scaleY = 25 * karma.y;
            this.karmaPixelB.x = pos.x;
            this.karmaPixelB.y = pos.y - 29f;
            this.containers[0].AddChild(this.karmaPixelB);
        }

        public override void Update()
        {
            base.Update();

            // In expedition mode the level 0 symbol flashes between white and red with the same
            // 0.01-per-tick ramp as the HUD arrow, whatever the shown karma.
            if (graphics.expeditionMode)
            {
                if (this.colorDir)
                {
                    if (this.karmaSymbols[0].color.b <= 0.25f)
                    {
                        this.karmaSymbols[0].color = new Color(1f, 0.25f, 0.25f);
                        this.colorDir = false;
                    }
                    else
                        if (this.karmaSymbols[0].color.b > 0.25f)
                    {
                        this.karmaSymbols[0].color -= new Color(0f, 0.01f, 0.01f, 0f);
                    }
                }
                else
                    if (!this.colorDir)
                {
                    if (this.karmaSymbols[0].color.b >= 1f)
                    {
                        this.karmaSymbols[0].color = Color.white;
                        this.colorDir = true;
                    }
                    else
                        if (this.karmaSymbols[0].color.b < 1f)
                    {
                        this.karmaSymbols[0].color += new Color(0f, 0.01f, 0.01f, 0f);
                    }
                }
            }

            //Reinforced Symbol Stuff
            if (this.fadeReinforced && this.reinforcedSprite.isVisible)
            {
                // The roll gives a 1 in 10 chance of a small downward jitter and 1 in 10 of an
                // upward one. Easing by 5% alone never reaches 0, so the hide step depends on a
                // downward jitter once alpha is small.
                int roll = RXRandom.Range(0, 10);
                this.reinforcedSprite.alpha = Mathf.Lerp(this.reinforcedSprite.alpha, 0f, 0.05f) + ((roll == 1) ? RXRandom.Range(-0f, -0.1f) : 0f) + ((roll == 9) ? RXRandom.Range(0f, 0.1f) : 0f);
                if (this.reinforcedSprite.alpha <= 0f)
                {
                    // Once hidden, alpha is reset to 1 so the sprite is ready if shown again.
                    this.reinforcedSprite.isVisible = false;
                    this.reinforcedSprite.alpha = 1f;
                }
            }

            if (this.moveToKarma >= 0)
            {
                // The ring fades if the player was reinforced at the start but no longer is.
                if (this.reinforced && !this.playerReinforced)
                {
                    this.fadeReinforced = true;
                }
                // Death with reinforcement, or death at karma 0, keeps the level. The column
                // drifts up until the current symbol is 5 units off centre, then falls back at
                // -0.5 easing toward -0.1.
                if ((this.reinforced || this.karma.x == 0) && this.died)
                {
                    if (this.dir)
                    {
                        this.scrollVel = Mathf.Lerp(this.scrollVel, 0.5f, 0.05f);
                    }
                    else
                    {
                        this.scrollVel = Mathf.Lerp(this.scrollVel, -0.1f, 0.05f);
                    }

                    // The 5-unit offset is the turn point: velocity reverses and dir clears so the
                    // settle check can fire.
                    if (Mathf.Abs(this.karmaSymbols[this.karma.x].y - this.pos.y) >= 5f)
                    {
                        this.scrollVel = -0.5f;
                        this.dir = false;
                    }
                    else
                        if (((Mathf.Abs(this.karmaSymbols[this.karma.x].y - this.pos.y) <= 0.5f) || ((this.karmaSymbols[this.karma.x].y - this.pos.y) < 0f && this.scrollVel < 0f) || ((this.karmaSymbols[this.karma.x].y - this.pos.y) > 0f && this.scrollVel > 0f)) && !this.dir)
                    {
                        for (int k = 0; k < this.karmaSymbols.Count; k++)
                        {
                            // Snapping every symbol to exact 25-unit spacing removes any drift
                            // left by fractional velocities.
                            this.karmaSymbols[k].y = this.pos.y + (k - this.karma.x) * 25;
                        }
                        this.Pulse();
                        this.scrollVel = 0f;
                        this.moveToKarma = -1;

                        this.graphics.StartLadder(this.num + 1, this.owner as KarmaLadder);
                    }
                }
                else if (!this.died && this.karma.x == this.karma.y)
                {
                    if (this.dir)
                    {
                        this.scrollVel = Mathf.Lerp(this.scrollVel, -0.5f, 0.05f);
                    }
                    else
                    {
                        this.scrollVel = Mathf.Lerp(this.scrollVel, 0.1f, 0.05f);
                    }

                    if (Mathf.Abs(this.karmaSymbols[this.karma.x].y - this.pos.y) >= 5f)
                    {
                        this.scrollVel = 0.5f;
                        this.dir = false;
                    }
                    else
                        if (((Mathf.Abs(this.karmaSymbols[this.karma.x].y - this.pos.y) <= 0.5f) || ((this.karmaSymbols[this.karma.x].y - this.pos.y) < 0f && this.scrollVel < 0f) || ((this.karmaSymbols[this.karma.x].y - this.pos.y) > 0f && this.scrollVel > 0f)) && !this.dir)
                    {
                        for (int l = 0; l < this.karmaSymbols.Count; l++)
                        {
                            this.karmaSymbols[l].y = this.pos.y + (l - this.karma.x) * 25;
                        }
                        this.Pulse();
                        this.scrollVel = 0f;
                        this.moveToKarma = -1;

                        this.graphics.StartLadder(this.num + 1, this.owner as KarmaLadder);
                    }
                }
                else
                {
                    // Normal move. The target symbol has crossed centre if its offset and the
                    // velocity share a sign, so everything snaps to the target.
                    if (((this.karmaSymbols[this.moveToKarma].y - this.pos.y < 0f) && this.scrollVel < 0f) || ((this.karmaSymbols[this.moveToKarma].y - this.pos.y) > 0f && this.scrollVel > 0f))
                    {
                        for (int m = 0; m < this.karmaSymbols.Count; m++)
                        {
                            this.karmaSymbols[m].y = this.pos.y + (m - this.moveToKarma) * 25;
                        }
                        this.Pulse();
                        this.scrollVel = 0f;
                        this.moveToKarma = -1;

                        this.graphics.StartLadder(this.num + 1, this.owner as KarmaLadder);
                    }
                    else
                        if (Mathf.Abs(this.karmaSymbols[this.moveToKarma].y - this.pos.y) < 0.25f)
                    {
                        this.Pulse();
                        this.scrollVel = 0f;
                        this.moveToKarma = -1;

                        this.graphics.StartLadder(this.num + 1, this.owner as KarmaLadder);
                    }
                    else
                        if (Mathf.Abs(this.karmaSymbols[this.moveToKarma].y - this.pos.y) < 5f)
                    {
                        // Within 5 units, speed becomes half of max(0.75 * |v|, 1), keeping the
                        // sign: |v| of 1 gives 0.5, and |v| of 2 gives 0.75.
                        this.scrollVel = Mathf.Max(Mathf.Abs(this.scrollVel * 0.75f), 1f) * ((this.scrollVel >= 0f) ? 0.5f : -0.5f);
                    }
                    else
                    {
                        // Farther out, velocity eases 5% per tick toward karma.x - moveToKarma.
                        // Going from 2 to 3 aims at -1, moving the symbols down until level 3
                        // reaches centre.
                        this.scrollVel = Mathf.Lerp(this.scrollVel, this.karma.x - this.moveToKarma, 0.05f);
                    }
                }
            }
        }

        public override void GrafUpdate(float timeStacker)
        {
            base.GrafUpdate(timeStacker);
            foreach (FSprite symbol in karmaSymbols)
            {
                // Lerp from y to y + scrollVel adds scrollVel * timeStacker, so motion is applied
                // every render frame.
                symbol.y = Mathf.Lerp(symbol.y, symbol.y + scrollVel, timeStacker);
            }
        }

        public void Pulse()
        {
            // Radius 12 fade circle at the ladder's centre, in the screen's third ladder
            // container.
            this.hud.fadeCircles.Add(new FadeCircle(this.hud, 12f, 8f, 0.4f, 40f, 4f, this.pos, this.containers[2]));
        }

        /// <summary>
        /// k must be a valid level; the bounce paths only use it as the active flag, while the
        /// normal path scrolls to it.
        /// </summary>
        public void GoToKarma(int k)
        {
            this.dir = true;
            this.moveToKarma = k;
        }
    }
}
