using UnityEngine;
using UnityEngine.UI;

namespace _SmashCube
{
    /// <summary>
    /// Shows progress as "value/max" on the object's Text.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class ProgressController : MonoBehaviour
    {
        private Text text;
        private int max;

        private void Awake()
        {
            text = GetComponent<Text>();
        }

        public void Init(int max)
        {
            this.max = max;
            UpdateProgress(0);
        }

        public void UpdateProgress(int value)
        {
            text.text = value + "/" + max;
        }
    }
}
