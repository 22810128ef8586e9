/*
 * Sizes a child health bar from its parent MoveAiTank's pd, keeps it facing the Player-tagged
 * object, and turns it red below 50.
 */
using UnityEngine;

public class MoveEnemyTankHealth : MonoBehaviour
{
	private MoveAiTank mat;
	private Transform playerPos;
	private float health;
	void Start()
	{
		GameObject player = GameObject.FindWithTag("Player");
		playerPos = player.transform;
		mat = transform.parent.transform.GetComponent<MoveAiTank>();
	}
	
	void Update()
	{
		// A pd of 100 gives a width of 10, and 45 gives 4.5.
		health = 10*mat.pd/100;
		transform.LookAt(playerPos, Vector3.up);
		transform.localScale = new Vector3(health, 0.7f, 0.05f);
		
		if(mat.pd < 50f)
		{
			transform.GetComponent<Renderer>().material.color = Color.red;
		}
	}
}
