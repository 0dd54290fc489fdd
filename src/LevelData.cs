/*
 * Serializable shapes that JsonUtility fills from each level record: the player start, one voxel
 * product and one adjustment named by prefab with their transforms, and a list of obstacles.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace _SmashCube
{
    [System.Serializable]
    public class LevelData
    {
        public int levelNumber;
        public string chapter;
        public SimpleTransformData playerData;
        public SimpleTransformData voxelProductData;
        public SimpleTransformData adjustmentData;
        public List<ObstacleData> obstacles;
    }

    [Serializable]
    public class ObstacleData
    {
        /// <summary>
        /// Matched against obstacle prefab names, with surrounding whitespace ignored, when the
        /// level is built.
        /// </summary>
        public string id;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
    }

    [Serializable]
    public struct SimpleTransformData
    {
        public string name;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;

        public SimpleTransformData(string nam, Vector3 pos, Quaternion rot, Vector3 sca)
        {
            name = nam;
            position = pos;
            rotation = rot;
            scale = sca;
        }
    }
}
