/*
 * Moves an object along a looping path offset from its start position, and MoveRange maps a
 * progress value to per-axis curve offsets scaled by each range. Progress advances in FixedUpdate
 * and jumps back to timeRange.x after passing timeRange.y. Objects that move in z also turn to
 * face their horizontal heading.
 */
using UnityEngine;

namespace _SmashCube
{
    [System.Serializable]
    public class MoveRange
    {
        [SerializeField]
        AnimationCurve xCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField]
        float xRange = 1;
        [SerializeField]
        AnimationCurve yCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField]
        float yRange = 1;
        [SerializeField]
        AnimationCurve zCurve = AnimationCurve.Linear(0, 0, 1, 1);
        [SerializeField]
        float zRange = 1;

        /// <summary>
        /// The default (0, 1) matches the span of the default linear curves.
        /// </summary>
        public Vector2 timeRange = Vector2.up;
        public float initialPoint;

        public float ZRange { get => zRange; }

        public Vector3 Evalute(float t)
        {
            return new Vector3(xCurve.Evaluate(t) * xRange, yCurve.Evaluate(t) * yRange, zCurve.Evaluate(t) * zRange);
        }
    }
    public class MovableObject : MonoBehaviour
    {
        [Header("XYZ Range Configuration")]
        [SerializeField]
        MoveRange moveRange;

        [Header("Move Configuration")]
        [SerializeField]
        float speed;
        private float currentPoint;
        private Vector3 initialPos;

        private void OnEnable()
        {
            currentPoint = moveRange.initialPoint;
            initialPos = transform.position;
        }

        private void Start()
        {
            initialPos = transform.position;
        }

        private void FixedUpdate()
        {
            // The reset is checked before advancing, so progress can sit one step past
            // timeRange.y; at speed 0.5 and a 0.02 step it moves 0.01 per step, giving 100 steps
            // per loop.
            if (currentPoint > moveRange.timeRange.y)
            {
                currentPoint = moveRange.timeRange.x;
            }

            currentPoint += speed * Time.fixedDeltaTime;
            var oldPos = transform.position;
            transform.position = initialPos + moveRange.Evalute(currentPoint);

            if (moveRange.ZRange != 0)
            {
                Vector3 deltaVector = transform.position - oldPos;
                deltaVector.y = 0;
                deltaVector.Normalize();
                var oldRot = transform.rotation;
                // Faces the flattened movement direction, then yaws back 90 degrees and blends 15%
                // of the way each step so turns are smoothed.
                transform.LookAt(oldPos + deltaVector * 100);
                var newRot = transform.eulerAngles;
                newRot.y -= 90;
                transform.rotation = Quaternion.Lerp(oldRot, Quaternion.Euler(newRot), 0.15f);
            }

        }
    }
}
