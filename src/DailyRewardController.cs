using System;
using System.Globalization;
using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// Hands out a random coin reward at most once per interval. The next reward time is kept in
    /// PlayerPrefs; on the first run the reward is available at once.
    /// </summary>
    public class DailyRewardController : MonoBehaviour
    {
        public static DailyRewardController Instance { get; private set; }

        private const string NextRewardTimeKey = "NEXT_DAILY_REWARD_TIME";

        public bool disable;
        public int rewardIntervalHours = 6;
        public int minRewardValue = 20;
        public int maxRewardValue = 50;

        public TimeSpan TimeUntilReward => GetNextRewardTime() - DateTime.Now;

        private void Awake()
        {
            Instance = this;
        }

        public bool CanRewardNow()
        {
            return TimeUntilReward <= TimeSpan.Zero;
        }

        public int GetRandomReward()
        {
            return UnityEngine.Random.Range(minRewardValue, maxRewardValue + 1);
        }

        public void ResetNextRewardTime()
        {
            DateTime next = DateTime.Now.AddHours(rewardIntervalHours);
            PlayerPrefs.SetString(NextRewardTimeKey, next.Ticks.ToString(CultureInfo.InvariantCulture));
        }

        private DateTime GetNextRewardTime()
        {
            if (!PlayerPrefs.HasKey(NextRewardTimeKey))
            {
                return DateTime.Now;
            }
            long ticks = long.Parse(PlayerPrefs.GetString(NextRewardTimeKey), CultureInfo.InvariantCulture);
            return new DateTime(ticks);
        }
    }
}
