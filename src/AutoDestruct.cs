using UnityEngine;

// Removes its object once it has been enabled for delay seconds.
public class AutoDestruct : MonoBehaviour
{
	public float delay = 3f;

	void Update()
	{
		delay -= Time.deltaTime;
		if (delay <= 0f)
		{
			Destroy(gameObject);
		}
	}
}
