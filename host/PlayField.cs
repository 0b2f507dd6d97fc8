// The host's view of the play field, which has no text of its own on the screen: the round, the
// cannon, each peg with its cell and value, the balls in play. And the names that the contact
// command takes: an object's name, "name#n" for the n-th (from 0) of that name in the order the
// screen lists them, "name*" for every one of that name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static class PlayField
    {
        /// <summary>
        /// The live, active objects that a contact word names.
        /// </summary>
        public static List<GameObject> Find(string word)
        {
            bool all = word.EndsWith("*");
            int hash = word.LastIndexOf('#');
            string name = all ? word.Substring(0, word.Length - 1) : hash > 0 ? word.Substring(0, hash) : word;
            List<GameObject> named = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToList();
            if (all) return named;
            int index = hash > 0 && int.TryParse(word.Substring(hash + 1), out int n) ? n : 0;
            return index < named.Count ? new List<GameObject> { named[index] } : new List<GameObject>();
        }

        /// <summary>
        /// Prints the run in play, if there is one.
        /// </summary>
        public static void Print(TextWriter output)
        {
            GameManager manager = MonoSingleton<GameManager>.Instance;
            Level level = manager.GetLevel();
            if (level == null) return;
            CannonController cannons = level.GetCannonController();
            output.WriteLine("  round " + manager.GetRoundNumber() + ", " + cannons.GetGameBallsCount() + " balls, cannon " + cannons.GetCannonType()
                + (cannons.GetCurrentCannon().GetHasCannonFired() ? " fired" : manager.GetCannonInteractionAllowed() ? " ready" : " locked"));
            var seen = new Dictionary<string, int>();
            foreach (Peg peg in Object.FindObjectsOfType<Peg>())
            {
                seen.TryGetValue(peg.name, out int n);
                seen[peg.name] = n + 1;
                if (!peg.GetIsAwaitingDeath())
                    output.WriteLine("  peg " + peg.name + "#" + n + " at " + peg.GetPosX() + "," + peg.GetPosY() + " value " + peg.GetValue());
            }
            foreach (IGrouping<string, Ball> balls in Object.FindObjectsOfType<Ball>().GroupBy(b => b.name))
                output.WriteLine("  balls in play: " + balls.Count() + " " + balls.Key);
        }
    }
}
