/*
 * Attaches per-arrow drawing state (karma and ring sprites, animation counters, current and
 * previous position, radius and fade) to co-op player arrows without changing their class. GetData
 * returns the entry kept in a ConditionalWeakTable and creates an empty one on first use; the
 * entry does not keep its arrow alive.
 */
using System.Runtime.CompilerServices;
using JollyCoop.JollyHUD;
using UnityEngine;


 namespace Individual_Karma;





public static class PlayerArrowExtention
{

    public class ArrowData
    {
        public FSprite PlayerKarma { get; set; }
        public FSprite PlayerRing { get; set; }
        public int reinforceAnimation { get; set; }
        public int forceVisibleCounter { get; set; }
        public float RingSubtract { get; set; }
        public float lastSubtract { get; set; }
        public bool colorDir { get; set; }
        public Vector2 pos { get; set; }
        public float rad { get; set; }
        public float fade { get; set; }
        public Vector2 lastpos { get; set; }
        public float lastrad { get; set; }
        public float lastfade { get; set; }
    }

    public static ArrowData GetData(this JollyPlayerSpecificHud.JollyPlayerArrow arrow) =>
        _cwt.GetOrCreateValue(arrow);

    static readonly ConditionalWeakTable<JollyPlayerSpecificHud.JollyPlayerArrow, ArrowData> _cwt = new();
}
