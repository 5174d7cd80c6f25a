using UnityEngine;

public static class TransformExtensions 
{
	//Set the rotation to that of the normal passed in
	public static void RotateToNormal(this Transform transform, Vector3 normal)
	{
		//The Forward vector 
		Vector3 f = -Vector3.Cross(normal, transform.right);
		Quaternion rot = Quaternion.LookRotation(f, normal);
		transform.rotation = rot;
	}

	//The direction, in world coordinates, that points to the specified world position
	public static Vector3 DirectionPointingTo(this Transform transform, Vector3 worldPosition)
	{
		Vector3 vec = (worldPosition - transform.position);
		return vec.normalized;
	}

	//The direction, in world coordinates, that points to the position of the specified transform
	public static Vector3 DirectionPointingTo(this Transform transform, Transform targetTransform)
	{
		return DirectionPointingTo(transform, targetTransform.position);
	}
} //Transform
