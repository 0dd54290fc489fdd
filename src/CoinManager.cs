using System;
using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// Keeps the coin count in PlayerPrefs and announces every change.
    /// </summary>
    public class CoinManager : MonoBehaviour
    {
        public static CoinManager Instance { get; private set; }

        public static event Action<int> CoinsUpdated = delegate { };

        public int Coins
        {
            get => PlayerPrefs.GetInt("COINS", 0);
            private set => PlayerPrefs.SetInt("COINS", value);
        }

        private void Awake()
        {
            Instance = this;
        }

        public void AddCoins(int amount)
        {
            Coins += amount;
            CoinsUpdated(Coins);
        }
    }
}
