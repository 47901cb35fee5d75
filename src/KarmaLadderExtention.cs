/*
 * Attaches a LadderData holding a list of mini ladders to each KarmaLadder through a
 * ConditionalWeakTable, so the data lives only as long as its ladder.
 */
using Menu;
using System.Runtime.CompilerServices;

namespace Individual_Karma
{
    public static class KarmaLadderExtention
    {
        private static readonly ConditionalWeakTable<KarmaLadder, LadderData> _cwt = new ConditionalWeakTable<KarmaLadder, LadderData>();

        public static LadderData GetData(this KarmaLadder ladder)
        {
            // GetOrCreateValue builds an empty LadderData on first access; miniLadders stays null
            // until something assigns it.
            return _cwt.GetOrCreateValue(ladder);
        }

        public class LadderData
        {
            public System.Collections.Generic.List<MiniKarmaLadder> miniLadders { get; set; }

        }
    }
}
