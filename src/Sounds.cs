/*
 * Registers one custom sound ID; TEST stays null until Initialize has run.
 */
using RWCustom;
using HUD;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Individual_Karma
{
    public class Sounds
    {
        public static SoundID TEST;
        internal static void Initialize()
        {
            TEST = new SoundID("TEST", true);
        }
    }
}
