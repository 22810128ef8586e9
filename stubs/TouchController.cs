// Stands in for the on-screen sticks on the "Controller" object; the host sets their values through Input.
using UnityEngine;

public class TouchController : MonoBehaviour
{
	public float GetAxis(string axisName) => Input.GetAxis(axisName);
}
