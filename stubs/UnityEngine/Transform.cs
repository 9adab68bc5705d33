// Stand-in for the Unity engine (not Unity itself): the Transform hierarchy, world values computed through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new();
        Quaternion localRot = Quaternion.identity;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Quaternion localRotation { get => localRot; set => localRot = value.Normalized(); }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        /// <summary>
        /// Only world position and rotation are kept, and local scale is left as it is, unlike
        /// Unity, which also adjusts it to keep the world scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (newParent) gameObject.MoveToScene(newParent.gameObject.scene);
            if (worldPositionStays) SetPositionAndRotation(pos, rot);
            Host.RefreshTree(gameObject);
        }

        /// <summary>
        /// This multiplies the scales axis by axis and ignores the parents' rotations, which
        /// Unity's lossyScale takes into account.
        /// </summary>
        public Vector3 lossyScale => parentTransform is null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.TransformVector(localPosition);
            set
            {
                if (parentTransform is null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale, v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRot : parentTransform.rotation * localRot;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value.Normalized();
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;

        public void Rotate(float x, float y, float z) => localRotation = localRot * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        public Vector3 TransformDirection(Vector3 v) => rotation * v;
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            rotation = newRotation;
            position = newPosition;
        }
    }
}
