// Stand-in for the game's own assembly (global namespace and RWCustom): the world, rooms of tiles,
// abstract and realized objects, the player and the karma flower.
using System;
using System.Collections.Generic;
using UnityEngine;
using RWCustom;

namespace RWCustom
{
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 ToVector2() => new(x, y);
    }

    public static class Custom
    {
        public static RainWorld rainWorld;

        public static float LerpMap(float val, float fromA, float fromB, float toA, float toB, float exponent) =>
            Mathf.Lerp(toA, toB, Mathf.Pow(Mathf.InverseLerp(fromA, fromB, val), exponent));
    }
}

// A room index and a tile in it; saved as "room.x.y.abstractNode".
public struct WorldCoordinate
{
    public int room;
    public int x;
    public int y;
    public int abstractNode;

    public WorldCoordinate(int room, int x, int y, int abstractNode)
    {
        this.room = room;
        this.x = x;
        this.y = y;
        this.abstractNode = abstractNode;
    }

    public IntVector2 Tile => new(x, y);
    public bool Valid => room > -1;

    public string SaveToString() => room + "." + x + "." + y + "." + abstractNode;

    public static WorldCoordinate FromString(string s)
    {
        string[] parts = s.Split('.');
        return new WorldCoordinate(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3]));
    }
}

// A region: abstract rooms numbered from firstRoomIndex.
public class World
{
    public RainWorldGame game;
    public AbstractRoom[] abstractRooms;
    private readonly int firstRoomIndex;

    public World(RainWorldGame game, int firstRoomIndex, int roomCount)
    {
        this.game = game;
        this.firstRoomIndex = firstRoomIndex;
        abstractRooms = new AbstractRoom[roomCount];
        for (int i = 0; i < roomCount; i++)
        {
            abstractRooms[i] = new AbstractRoom { index = firstRoomIndex + i };
        }
    }

    public bool IsRoomInRegion(int room) => room >= firstRoomIndex && room < firstRoomIndex + abstractRooms.Length;

    public AbstractRoom GetAbstractRoom(WorldCoordinate pos) => IsRoomInRegion(pos.room) ? abstractRooms[pos.room - firstRoomIndex] : null;
}

public class RegionState
{
    public World world;

    public RegionState(World world)
    {
        this.world = world;
    }

    public void AdaptWorldToRegionState() => On.RegionState.RunAdaptWorldToRegionState(self => { }, this);
}

public class AbstractRoom
{
    public int index;
    public bool shelter;
    public Room realizedRoom;
    public List<AbstractWorldEntity> entities = new();

    public void AddEntity(AbstractWorldEntity entity) => entities.Add(entity);
}

// A room of 20-unit tiles; positions outside it read the nearest edge tile.
public class Room
{
    public class Tile
    {
        public bool Solid;
        public bool DeepWater;
        public bool wormGrass;
        public bool narrowSpace;
    }

    public RainWorldGame game;
    public AbstractRoom abstractRoom;
    public bool readyForAI = true;
    public AImap aimap;
    public Tile[,] Tiles;

    public Room(RainWorldGame game, AbstractRoom abstractRoom, int width, int height)
    {
        this.game = game;
        this.abstractRoom = abstractRoom;
        abstractRoom.realizedRoom = this;
        aimap = new AImap(this);
        Tiles = new Tile[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Tiles[x, y] = new Tile();
            }
        }
    }

    public IntVector2 GetTilePosition(Vector2 pos) => new((int)MathF.Floor(pos.x / 20f), (int)MathF.Floor(pos.y / 20f));

    public Tile GetTile(IntVector2 pos) => Tiles[Math.Clamp(pos.x, 0, Tiles.GetLength(0) - 1), Math.Clamp(pos.y, 0, Tiles.GetLength(1) - 1)];

    public Tile GetTile(Vector2 pos) => GetTile(GetTilePosition(pos));

    public WorldCoordinate GetWorldCoordinate(Vector2 pos)
    {
        IntVector2 tile = GetTilePosition(pos);
        return new WorldCoordinate(abstractRoom.index, tile.x, tile.y, -1);
    }

    /// <summary>
    /// Plays nothing in this stub, unlike the game's Room.PlaySound, which plays the sound at pos.
    /// </summary>
    public void PlaySound(SoundID soundId, Vector2 pos)
    {
    }
}

public class AImap
{
    private readonly Room room;

    public AImap(Room room)
    {
        this.room = room;
    }

    public Room.Tile getAItile(IntVector2 pos) => room.GetTile(pos);
}

public class AbstractWorldEntity
{
    public World world;
    public WorldCoordinate pos;

    public AbstractWorldEntity(World world, WorldCoordinate pos)
    {
        this.world = world;
        this.pos = pos;
    }
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public class AbstractObjectType : ExtEnumBase
    {
        /// <summary>
        /// The register argument is ignored in this stub, unlike the game's ExtEnum, which adds the
        /// value to its type's registered values when it is true.
        /// </summary>
        public AbstractObjectType(string value, bool register = false) : base(value) { }

        public static readonly AbstractObjectType Creature = new("Creature");
        public static readonly AbstractObjectType KarmaFlower = new("KarmaFlower");
    }

    public AbstractObjectType type;

    /// <summary>
    /// The realizedObject argument is dropped in this stub, unlike the game's constructor, which
    /// stores it in the object's realizedObject field.
    /// </summary>
    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos) : base(world, pos)
    {
        this.type = type;
    }
}

public class AbstractConsumable : AbstractPhysicalObject
{
    /// <summary>
    /// This stub drops ID, originRoom, placedObjectIndex and consumableData, unlike the game's
    /// AbstractConsumable, which keeps the last three in fields of the same names.
    /// </summary>
    public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, int ID, int originRoom, int placedObjectIndex, object consumableData)
        : base(world, type, realizedObject, pos) { }
}

public class AbstractCreature : AbstractPhysicalObject
{
    public Creature realizedCreature;
    public CreatureState state;

    public AbstractCreature(World world, WorldCoordinate pos, CreatureState state) : base(world, AbstractObjectType.Creature, null, pos)
    {
        this.state = state;
    }
}

public class CreatureState
{
    public bool alive = true;
}

public class PlayerState : CreatureState
{
    public int playerNumber;

    public PlayerState(int playerNumber)
    {
        this.playerNumber = playerNumber;
    }
}

public class BodyChunk
{
    public Vector2 pos;

    public void MoveFromOutsideMyUpdate(bool eu, Vector2 newPos)
    {
        pos = newPos;
    }
}

public class PhysicalObject
{
    public Room room;
    public BodyChunk[] bodyChunks;
    public List<Creature.Grasp> grabbedBy = new();
    public bool slatedForDeletion;

    public PhysicalObject(Room room, Vector2 pos, int chunks)
    {
        this.room = room;
        bodyChunks = new BodyChunk[chunks];
        for (int i = 0; i < chunks; i++)
        {
            bodyChunks[i] = new BodyChunk { pos = pos };
        }
    }

    public BodyChunk firstChunk => bodyChunks[0];

    public void Destroy()
    {
        slatedForDeletion = true;
    }
}

public class Creature : PhysicalObject
{
    public class Grasp
    {
        public Creature grabber;
        public PhysicalObject grabbed;

        public Grasp(Creature grabber, PhysicalObject grabbed)
        {
            this.grabber = grabber;
            this.grabbed = grabbed;
            grabbed.grabbedBy.Add(this);
        }

        public void Release() => grabbed.grabbedBy.Remove(this);
    }

    public bool dead;
    public AbstractCreature abstractCreature;

    public Creature(AbstractCreature abstractCreature, Room room, Vector2 pos, int chunks) : base(room, pos, chunks)
    {
        this.abstractCreature = abstractCreature;
        abstractCreature.realizedCreature = this;
    }

    public BodyChunk mainBodyChunk => bodyChunks[0];
}

// A slugcat of two body chunks: 0 the upper, 1 the lower, which stands on the ground.
public class Player : Creature
{
    public SlugcatStats slugcatStats;
    public object AI;
    public WorldCoordinate? karmaFlowerGrowPos;

    public Player(AbstractCreature abstractCreature, Room room, Vector2 pos, SlugcatStats.Name name) : base(abstractCreature, room, pos, 2)
    {
        slugcatStats = new SlugcatStats(name);
    }

    public PlayerState playerState => abstractCreature.state as PlayerState;
    public int KarmaCap => abstractCreature.world.game.GetStorySession.saveState.deathPersistentSaveData.karmaCap;

    public bool IsTileSolid(int bChunk, int relativeX, int relativeY)
    {
        IntVector2 tile = room.GetTilePosition(bodyChunks[bChunk].pos);
        return room.GetTile(new IntVector2(tile.x + relativeX, tile.y + relativeY)).Solid;
    }

    /// <summary>
    /// This stub's body is empty, so eating adds no food, unlike the game's Player.ObjectEaten,
    /// which adds the food the object gives.
    /// </summary>
    public void ObjectEaten(PhysicalObject edible)
    {
    }

    public void Update(bool eu) => On.Player.RunUpdate((self, e) => { }, this, eu);

    public void Die() => On.Player.RunDie(self =>
    {
        self.dead = true;
        self.abstractCreature.state.alive = false;
    }, this);
}

public class KarmaFlower : PhysicalObject
{
    public int bites = 4;

    public KarmaFlower(Room room, Vector2 pos) : base(room, pos, 1) { }

    // The game's bite: the last one eats the flower.
    public void BitByPlayer(Creature.Grasp grasp, bool eu) => On.KarmaFlower.RunBitByPlayer((self, g, e) =>
    {
        self.bites--;
        self.room.PlaySound(self.bites == 0 ? SoundID.Slugcat_Eat_Karma_Flower : SoundID.Slugcat_Bite_Karma_Flower, self.firstChunk.pos);
        self.firstChunk.MoveFromOutsideMyUpdate(e, g.grabber.mainBodyChunk.pos);
        if (self.bites < 1)
        {
            (g.grabber as Player).ObjectEaten(self);
            g.Release();
            self.Destroy();
        }
    }, this, grasp, eu);
}
