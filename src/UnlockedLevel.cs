/*
 * Stores the highest unlocked level in PlayerPrefs; Unlock writes only a larger level, so the
 * stored value never decreases, and a missing key reads as 0.
 */
using UnityEngine;

namespace _SmashCube
{
    public static class UnlockedLevel
    {
        public static readonly string unlocked_level_name = "UNLOCKED_LEVEL";

        public static void Unlock(int level)
        {
            int unlockedLevel = PlayerPrefs.GetInt(unlocked_level_name, 0);

            if (level > unlockedLevel)
            {
                PlayerPrefs.SetInt(unlocked_level_name, level);
            }
        }

        public static int GetUnlockedMaxLevel()
        {
            return PlayerPrefs.GetInt(unlocked_level_name, 0);
        }
    }
}
