using System.Collections;
using UnityEngine;

namespace _SmashCube
{
    /// <summary>
    /// The black circle of the level transition, grown onto or shrunk off the screen.
    /// </summary>
    public class TransitionCircle : MonoBehaviour
    {
        [SerializeField]
        private float duration = 0.3f;

        public void OnScreen()
        {
            StartCoroutine(CR_ScaleTo(Vector3.one));
        }

        public void OffScreen()
        {
            StartCoroutine(CR_ScaleTo(Vector3.zero));
        }

        private IEnumerator CR_ScaleTo(Vector3 goal)
        {
            Vector3 start = transform.localScale;
            float time = 0f;
            while (time < duration)
            {
                transform.localScale = Vector3.Lerp(start, goal, time / duration);
                yield return null;
                time += Time.deltaTime;
            }
            transform.localScale = goal;
        }
    }
}
