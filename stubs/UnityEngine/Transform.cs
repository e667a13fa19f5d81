// Stand-in for UnityEngine's Transform: positions add up the parents' positions; rotations are
// kept, not applied; a mesh's size is the product of the local scales up the chain.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Parent positions are only added here, unlike Unity, which also applies the parent's
            // rotation and scale to localPosition.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 eulerAngles
        {
            // Angles are summed axis by axis here, unlike Unity, which composes rotations as
            // quaternions.
            get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount => children.Count;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldAngles = eulerAngles;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                eulerAngles = worldAngles;
            }
        }

        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>The descendant, active or not, whose names below this transform join to the path.</summary>
        public Transform Find(string path) => Descendants().FirstOrDefault(d => d.Path(this) == path);
        public Transform FindChild(string path) => Find(path);

        internal IEnumerable<Transform> Descendants() => children.SelectMany(child => new[] { child }.Concat(child.Descendants()));

        internal string Path(Transform top) => parentTransform == null || parentTransform == top ? name : parentTransform.Path(top) + "/" + name;
    }
}
