// Stands in for the engine's standard camera-follow script: it keeps the camera behind and above its target.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	public float distance = 10f;
	public float height = 5f;

	void Update()
	{
		if (target == null)
			return;
		transform.position = target.position - target.forward * distance + Vector3.up * height;
		transform.LookAt(target);
	}
}
