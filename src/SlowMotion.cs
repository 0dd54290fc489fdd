using System.Collections;
using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// Slows time down for a short real-time span, then restores it.
    /// </summary>
    public class SlowMotion : MonoBehaviour
    {
        [SerializeField]
        private float slowTimeScale = 0.3f;
        [SerializeField]
        private float duration = 0.6f;

        private float originalFixedDeltaTime;

        private void Awake()
        {
            originalFixedDeltaTime = Time.fixedDeltaTime;
        }

        public void DoSlowMotion()
        {
            StartCoroutine(CR_SlowMotion());
        }

        private IEnumerator CR_SlowMotion()
        {
            Time.timeScale = slowTimeScale;
            // The physics step shrinks with the time scale so physics stays smooth while slowed.
            Time.fixedDeltaTime = originalFixedDeltaTime * slowTimeScale;
            yield return new WaitForSecondsRealtime(duration);
            Time.timeScale = 1f;
            Time.fixedDeltaTime = originalFixedDeltaTime;
        }
    }
}
