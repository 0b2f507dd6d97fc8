/*
 * Supplies a fixed application version string, reformats it to a chosen number of dot-separated
 * components, and compares dotted version strings numerically, component by component.
 */
using UnityEngine;

namespace Core.Utils
{
    public class ApplicationVersion
    {
        public static string GetApplicationVersion()
        {
            return "1.3.1.1377";
        }

        /// <summary>
        /// Takes components from the start until depth is reached, then pads with ".0": depth 2
        /// gives "1.3", and depth 6 gives "1.3.1.1377.0.0". Depth 0 or less still gives "1",
        /// because the check runs after the first append.
        /// </summary>
        public static string GetApplicationVersion(int depth)
        {
            string[] comp = GetApplicationVersion().Split('.');

            int trueDepth = 0;

            string formattedVersion = System.String.Empty;
            for (int i = 0; i < comp.Length; i++)
            {
                formattedVersion += i > 0 ? "." : System.String.Empty;
                formattedVersion += comp[i];
                trueDepth++;

                if(trueDepth >= depth)
                {
                    break;
                }
            }

            for(int i = trueDepth; i < depth; i++)
            {
                formattedVersion += ".0";
            }

            return formattedVersion;
        }

        // Returns true if the a given versions precedes another of the same size.
        public static bool PrecedesVersion(string version, string versionToCompare)
        {
            string[] versionToCompareTokens = versionToCompare.Split('.');
            int numTokens = versionToCompareTokens.Length;

            string[] versionTokens = version.Split('.');

            // Walks only as many tokens as versionToCompare has, so version needs at least that
            // many numeric tokens. "1.2.9" against "1.3.0" first differs at 2 versus 3 and returns
            // true; equal versions return false.
            for (int i = 0; i < numTokens; i++)
            {
                int versionToCompareToken = int.Parse(versionToCompareTokens[i]);
                int versionToken = int.Parse(versionTokens[i]);

                if (versionToCompareToken != versionToken)
                {
                    return versionToCompareToken > versionToken;
                }
            }

            return false;
        }
    }
}
