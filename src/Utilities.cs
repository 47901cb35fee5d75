/*
 * Holds a reference to the shared main mod object and defines nothing else.
 */
using RWCustom;
using UnityEngine;
namespace Individual_Karma
{
    public class Utilities
    {
        IndividualKarmaMain main;
        public Utilities(IndividualKarmaMain main)
        {
            this.main = main;
        }
    }
}
