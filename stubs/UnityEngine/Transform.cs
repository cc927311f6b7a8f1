// Stand-in for Unity's Transform: parent and children, local and world position, rotation and scale.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform m_Parent;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return m_Parent == null ? inParent : m_Parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            var local = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            var worldPosition = position;
            var worldRotation = rotation;
            if (m_Parent != null)
            {
                m_Parent.children.Remove(this);
            }
            m_Parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            // World position and rotation are kept but localScale is left unchanged, unlike Unity,
            // which also adjusts it so the world scale stays.
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            PlayerLoop.ActivityChanged(gameObject, wasActive);
        }

        public void SetAsFirstSibling()
        {
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(0, this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Walks child names along a path such as "Army/Banner", inactive children included.
        /// </summary>
        public Transform Find(string path)
        {
            var found = this;
            foreach (var name in path.Split('/'))
            {
                found = found?.children.FirstOrDefault(c => c.name == name);
            }
            return found;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }
}
