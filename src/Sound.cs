/*
 * A serializable clip entry that also carries a play counter hidden from the Inspector.
 */
using UnityEngine;

namespace _SmashCube
{
	[System.Serializable]
	public class Sound
	{
		public AudioClip clip;
		[HideInInspector] public int simultaneousPlayCount;
	}
}
