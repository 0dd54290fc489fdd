/*
 * Kicks its Rigidbody once on Start with an impulse of velocityThreshold along world x, and the
 * Test context menu repeats the kick.
 */
using UnityEngine;

namespace _SmashCube
{
    [RequireComponent(typeof(Rigidbody))]
    public class Pendulum : MonoBehaviour
    {
        Rigidbody _rigid;
        public float velocityThreshold;

        void Awake()
        {
            _rigid = GetComponent<Rigidbody>();
        }

        void Start()
        {
            Test();
        }

        [ContextMenu("Test")]
        public void Test() {
            _rigid.AddForce(velocityThreshold, 0, 0, ForceMode.Impulse);
        }
    }
}
