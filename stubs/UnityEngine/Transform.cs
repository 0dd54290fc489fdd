// Stand-in for the Unity engine: Transform, with local pose, parent and children.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => _parent;

        /// <summary>
        /// Scales are multiplied axis by axis and the parent's rotation is ignored, unlike Unity,
        /// whose lossyScale swaps axes under a parent turned 90 degrees with an uneven scale.
        /// </summary>
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }

                var local = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                var scale = _parent.lossyScale;
                localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
            }
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>With worldPositionStays the world pose is kept; activity follows the new parent.</summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var pose = (position, rotation, lossyScale);
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pose.position;
                rotation = pose.rotation;
                var scale = parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(pose.lossyScale.x / scale.x, pose.lossyScale.y / scale.y, pose.lossyScale.z / scale.z);
            }

            if (wasActive != gameObject.activeInHierarchy)
            {
                Host.ActiveChanged(gameObject, !wasActive);
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }
}
