/*
 * Holds the adjustment prefabs that level building looks up by name.
 */
using UnityEngine;

namespace _SmashCube
{
    public class AdjustmentGroup : MonoBehaviour
    {
        public Adjustment[] adjustments;
    }
}
