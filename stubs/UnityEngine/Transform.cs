// Stand-in for UnityEngine's Transform and RectTransform: a parent/child hierarchy holding plain position, rotation, scale and UI rectangle values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_transform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Adds the parent's world position to localPosition without applying the parent's
            // rotation or scale, so a child of a rotated or scaled parent lands elsewhere than in
            // Unity; the setter below mirrors this.
            get { return parent_transform == null ? localPosition : parent_transform.position + localPosition; }
            set { localPosition = parent_transform == null ? value : value - parent_transform.position; }
        }

        public Quaternion rotation
        {
            get { return parent_transform == null ? localRotation : parent_transform.rotation * localRotation; }
            set { localRotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Transform parent
        {
            get { return parent_transform; }
        }

        public Transform root
        {
            get { return parent_transform == null ? this : parent_transform.root; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool was_active = gameObject.activeInHierarchy;
            Vector3 world_position = position;
            Quaternion world_rotation = rotation;
            if (parent_transform != null)
            {
                parent_transform.children.Remove(this);
            }
            parent_transform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world_position;
                rotation = world_rotation;
            }
            if (gameObject.activeInHierarchy != was_active)
            {
                Engine.ActiveChanged(gameObject, !was_active);
            }
        }

        public void SetAsFirstSibling()
        {
            if (parent_transform != null)
            {
                parent_transform.children.Remove(this);
                parent_transform.children.Insert(0, this);
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * Quaternion.Euler(eulers);
            }
            else
            {
                rotation = Quaternion.Euler(eulers) * rotation;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            // Reads and writes localPosition directly and ignores the anchors, whereas Unity
            // measures anchoredPosition from the anchor reference point.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += new Vector2(offset.x * pivot.x, offset.y * pivot.y);
            }
        }

        public Rect rect
        {
            // Size here is always sizeDelta; in Unity, sizeDelta is added to the span between the
            // anchors, so stretched anchors give a different rect.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Corners here leave out the rotation and scale of this transform and its parents,
            // which Unity applies.
            Vector3 p = position;
            float x_min = p.x - pivot.x * sizeDelta.x;
            float y_min = p.y - pivot.y * sizeDelta.y;
            float x_max = x_min + sizeDelta.x;
            float y_max = y_min + sizeDelta.y;
            fourCornersArray[0] = new Vector3(x_min, y_min, p.z);
            fourCornersArray[1] = new Vector3(x_min, y_max, p.z);
            fourCornersArray[2] = new Vector3(x_max, y_max, p.z);
            fourCornersArray[3] = new Vector3(x_max, y_min, p.z);
        }
    }
}
