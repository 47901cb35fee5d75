/*
 * Gives each player their own karma flower on death, using per-player fields in the shared main
 * object: a growth spot, a pending flag and a pending position. Player update records the spot,
 * death sets the flag and calls the session's placement routine, and that routine's hook turns the
 * flag into a pending position. Region loading then spawns the flower and lists it for map
 * markers. Eating the final bite runs custom code that can start the reinforcement animation.
 */
using UnityEngine;
using HUD;
namespace Individual_Karma
{
    public class KarmaFlowerHandling
    {
        /// <summary>
        /// Shared mod state; every hook here indexes its playerdata array by player number.
        /// </summary>
        IndividualKarmaMain main;
        public void PlayerUpdateHook(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            // A living player in the spot's region has no pending death flower there, since loading
            // the region places it; a spot in another region waits until that region loads.
            if (!self.dead && main.playerdata[self.playerState.playerNumber].karmaFlowerPos != null && self.abstractCreature.world.IsRoomInRegion(main.playerdata[self.playerState.playerNumber].karmaFlowerPos.Value.room))
                main.playerdata[self.playerState.playerNumber].karmaFlowerPos = null;
            if (self.room == null)
                return;
            if (self.room.game.IsStorySession)
            {
                // Records a spot only when the player is alive and not grabbed. The lower body
                // chunk must be on a solid tile, with open tiles at and above it. It must also be
                // outside deep water, worm grass, narrow spaces and shelters.
                if (self.AI == null && (main.playerdata[self.playerState.playerNumber].reinforcedKarma || self.slugcatStats.name == SlugcatStats.Name.Yellow) && (!self.dead && self.grabbedBy.Count == 0 && self.IsTileSolid(1, 0, -1) && !self.room.GetTile(self.bodyChunks[1].pos).DeepWater && !self.IsTileSolid(1, 0, 0) && !self.IsTileSolid(1, 0, 1) && !self.room.GetTile(self.bodyChunks[1].pos).wormGrass) && (!self.room.readyForAI || !self.room.aimap.getAItile(self.room.GetTilePosition(self.bodyChunks[1].pos)).narrowSpace) && !self.room.abstractRoom.shelter)
                {
                    self.karmaFlowerGrowPos = self.room.GetWorldCoordinate(self.bodyChunks[1].pos);
                    // Copies the spot to every dead realized player, so a later placement for them
                    // uses this living player's footing.
                    foreach (AbstractCreature abstractCreature in self.room.game.Players)
                    {
                        if (abstractCreature.realizedCreature != null && abstractCreature.realizedCreature.dead)
                            (abstractCreature.realizedCreature as Player).karmaFlowerGrowPos = self.karmaFlowerGrowPos;
                    }
                }
            }
        }
        public void MapHook(On.HUD.Map.orig_ctor orig, Map self, HUD.HUD hud, Map.MapData mapData)
        {
            orig(self, hud, mapData);
            foreach (WorldCoordinate? flowercoord in main.FlowerCoords)
                if (flowercoord != null)
                    self.mapObjects.Add(new Map.FlowerMarker(self, ((WorldCoordinate)flowercoord).room, ((WorldCoordinate)flowercoord).Tile.ToVector2() * 20f));
        }
        public void AdaptWorldHook(On.RegionState.orig_AdaptWorldToRegionState orig, RegionState self)
        {
            // Runs before orig. Each pending flower in this region becomes an abstract object, is
            // recorded for map markers and is cleared so it spawns only once.
            foreach (PlayerData playerdata in main.playerdata)
                if (playerdata.karmaFlowerPos != null && playerdata.karmaFlowerPos.Value.Valid && self.world.IsRoomInRegion(playerdata.karmaFlowerPos.Value.room))
                {
                    self.world.GetAbstractRoom((WorldCoordinate)playerdata.karmaFlowerPos).AddEntity(new AbstractConsumable(self.world, AbstractPhysicalObject.AbstractObjectType.KarmaFlower, null, (WorldCoordinate)playerdata.karmaFlowerPos, self.world.game.GetNewID(), -2, -2, null));
                    main.FlowerCoords.Add(playerdata.karmaFlowerPos);
                    playerdata.karmaFlowerPos = null;
                }
            orig(self);
        }
        public void PlaceKarmaFlowerHook(On.StoryGameSession.orig_PlaceKarmaFlowerOnDeathSpot orig, StoryGameSession self)
        {
            AbstractCreature player = null;
            // Only the first realized player with the flag set is handled per call; other flagged
            // players keep their flag.
            foreach (AbstractCreature abstractCreature in self.Players)
            {
                if (abstractCreature.realizedCreature != null && main.playerdata[(abstractCreature.state as PlayerState).playerNumber].placeKarmaFlower)
                {
                    player = abstractCreature;
                    break;
                }
            }
            if (player != null)
            {
                // Takes the last spot stored by the update hook; it is consumed when that region
                // is next adapted.
                main.playerdata[(player.state as PlayerState).playerNumber].karmaFlowerPos = (player.realizedCreature as Player).karmaFlowerGrowPos;
                main.playerdata[(player.state as PlayerState).playerNumber].placeKarmaFlower = false;
            }
            orig(self);
        }
        public void PlayerDieHook(On.Player.orig_Die orig, Player self)
        {
            // A player with no room falls back to the realized room at its abstract position; if
            // neither exists, nothing is placed.
            Room room = self.room;
            if (room == null)
                room = self.abstractCreature.world.GetAbstractRoom(self.abstractCreature.pos).realizedRoom;
            if (room != null)
            {
                if (main.playerdata[self.playerState.playerNumber].reinforcedKarma && room.game.session is StoryGameSession && !(ModManager.MSC && room.game.wasAnArtificerDream))
                {
                    // The flag must be set before this call, since the placement hook reads it to
                    // choose which player's spot to store.
                    main.playerdata[self.playerState.playerNumber].placeKarmaFlower = true;
                    (room.game.session as StoryGameSession).PlaceKarmaFlowerOnDeathSpot();
                }
            }
            orig(self);
        }
        public void KarmaFlowerBitHook(On.KarmaFlower.orig_BitByPlayer orig, KarmaFlower self, Creature.Grasp grasp, bool eu)
        {
            // Non-final bites go to the original, e.g. 3 bites becomes 2 there. With 1 bite left,
            // the code below runs instead, and reaching 0 plays the eating sound.
            if (self.bites - 1 >= 1)
            {
                orig(self, grasp, eu);
                return;
            }
            self.bites--;
            self.room.PlaySound(self.bites == 0 ? SoundID.Slugcat_Eat_Karma_Flower : SoundID.Slugcat_Bite_Karma_Flower, self.firstChunk.pos);
            self.firstChunk.MoveFromOutsideMyUpdate(eu, grasp.grabber.mainBodyChunk.pos);
            (grasp.grabber as Player).ObjectEaten(self);
            // Outside story sessions, or for a player already reinforced, the flower is eaten
            // without the animation.
            if ((grasp.grabber as Player).room.game.session is StoryGameSession && !main.playerdata[(grasp.grabber as Player).playerState.playerNumber].reinforcedKarma)
            {
                main.graphics.AnimateKarmaReinforcement((grasp.grabber as Player).playerState.playerNumber);
            }
            grasp.Release();
            self.Destroy();
        }
        public KarmaFlowerHandling(IndividualKarmaMain main)
        {
            this.main = main;
        }
    }
}
