/*
 * Shows a 0–1 fraction as a whole-number percentage on this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _SmashCube
{
    public class VoxelPieceLeft : MonoBehaviour
    {
        Text txtPercent;
        void Awake()
        {
            txtPercent = this.GetComponent<Text>();
        }

        public void SetPieceLeft(float percent)
        {
            // The cast truncates, so 0.999 shows as 99%.
            txtPercent.text = ((int)(percent * 100)).ToString() + "%";
        }
    }
}
