/*
 * Notifies any IOutsideCollision component on a collider when that collider leaves this object's
 * trigger.
 */
using UnityEngine;

namespace _SmashCube
{
    public class OutsideDetector : MonoBehaviour
    {
        private void OnTriggerExit(Collider other)
        {
            var iOut = other.GetComponent<IOutsideCollision>();
            if (iOut != null)
            {
                iOut.CollideWithOutsideDetector();
            }
        }
    }
}
