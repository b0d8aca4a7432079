// Stand-in for Unity's engine part: Transform (Unity's parent/child math).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        internal Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        // Setting the parent keeps the world position, rotation and (as far as it can) scale.
        public Transform parent
        {
            get => parentT;
            set
            {
                if (ReferenceEquals(value, parentT)) return;
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                bool was = go.running;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                position = pos;
                rotation = rot;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                Engine.RunningChanged(go, was);
            }
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentT == null ? m : parentT.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 s = localScale;
                var m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f / s.x, 1f / s.y, 1f / s.z))
                    * Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(localRotation), Vector3.one)
                    * Matrix4x4.TRS(-localPosition, Quaternion.identity, Vector3.one);
                return parentT == null ? m : m * parentT.worldToLocalMatrix;
            }
        }

        // A direct child by name.
        public Transform FindChild(string name)
        {
            // Only direct children are compared, and only by exact name, so a slash-separated path
            // such as "Arm/Hand" never matches here, unlike Unity's Find, which walks such paths
            // down the hierarchy.
            foreach (var c in children)
                if (c.go.name == name) return c;
            return null;
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }
}
