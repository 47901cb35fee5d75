/*
 * Remix options interface for the mod; it defines no configurable options.
 */
using Menu.Remix.MixedUI;
using UnityEngine;
namespace Individual_Karma
{
    public class Options : OptionInterface
    {
        public Options()
        {
        }
    }
}
