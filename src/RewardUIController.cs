using UnityEngine;
using UnityEngine.UI;

namespace _SmashCube
{
    /// <summary>
    /// The reward panel: shows the amount won and adds it to the coins.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class RewardUIController : MonoBehaviour
    {
        public void Reward(int reward)
        {
            GetComponent<Text>().text = "+" + reward;
            CoinManager.Instance.AddCoins(reward);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
