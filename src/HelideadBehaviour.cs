/*
 * On any collision, spawns helipar at its own position and destroys its own object.
 */
using UnityEngine;
using GlobalScripts;
public class HelideadBehaviour : MonoBehaviour
{
	public GameObject helipar;
    void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
		
	}
	
	void OnCollisionEnter(Collision col)
	{
		Instantiate(helipar, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}
}
