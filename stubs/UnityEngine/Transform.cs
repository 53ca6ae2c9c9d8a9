// Stand-in for the Unity engine: Transform, a node of the parent/child hierarchy. Each keeps its
// pose relative to its parent; world values are worked out through the parents, so moving a
// parent moves its children.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 localPosition = Vector3.zero;
		internal Quaternion localRotation = Quaternion.identity;
		internal Vector3 localScaleValue = Vector3.one;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : Quaternion.Combine(parentTransform.rotation, localRotation); }
			set { localRotation = parentTransform == null ? value : Quaternion.Combine(Quaternion.Invert(parentTransform.rotation), value); }
		}

		/// <summary>
		/// The scale relative to the parent.
		/// </summary>
		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		/// <summary>
		/// The scale in the world, the product of the scales up the hierarchy.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return parentTransform == null ? localScaleValue : Scale(parentTransform.lossyScale, localScaleValue); }
		}

		/// <summary>
		/// Setting it keeps the world position, rotation and scale.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (ReferenceEquals(value, parentTransform))
					return;
				for (Transform t = value; t != null; t = t.parentTransform)
				{
					if (ReferenceEquals(t, this))
					{
						Debug.LogError("Setting the parent of '" + name + "' would make a loop in the hierarchy.");
						return;
					}
				}
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				GameObject.Activate(gameObject, () => {
					if (parentTransform != null)
						parentTransform.children.Remove(this);
					parentTransform = value;
					if (value != null)
						value.children.Add(this);
					position = worldPosition;
					rotation = worldRotation;
					localScaleValue = value == null ? worldScale : Divide(worldScale, value.lossyScale);
				});
			}
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromTo(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value, Vector3.up); }
		}

		/// <summary>
		/// Turns by the Euler angles (degrees, z then x then y) about the local axes.
		/// </summary>
		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = Quaternion.Combine(localRotation, Quaternion.Euler(eulerAngles));
		}

		/// <summary>
		/// Turns by angle degrees about the axis given in local space.
		/// </summary>
		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = Quaternion.Combine(localRotation, Quaternion.AxisAngle(axis, angle));
		}

		/// <summary>
		/// The old form: turns about a world-space axis through the object's own position; the
		/// angle is in radians.
		/// </summary>
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.Combine(Quaternion.AxisAngle(axis, angle * 57.29578f), rotation);
		}

		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + localRotation * Scale(localScaleValue, point);
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			return Divide(Quaternion.Invert(localRotation) * (p - localPosition), localScaleValue);
		}

		static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
