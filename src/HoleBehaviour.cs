using UnityEngine;

public class HoleBehaviour : MonoBehaviour
{
	private GameObject mainplayer;
    void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		// Turns the object toward the main camera every frame.
		transform.LookAt(Camera.main.transform, Vector3.up);
	}
}
