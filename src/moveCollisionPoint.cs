/*
 * Each spawned collision point adds itself to its parent's collisionPoints list, then every 0.05
 * seconds shifts left by the parent's point spacing, keeping pace with the drawn line, until it
 * passes x = -29 and leaves.
 */
using UnityEngine;

public class moveCollisionPoint : MonoBehaviour {

	private GameObject curveSpawner;
	private frequencyGameControl curveSpawnerScript;
	private float offset;
	private Vector3 startPos;
	
	void Start()
	{
		curveSpawner = this.transform.parent.gameObject;
		curveSpawnerScript = curveSpawner.GetComponent<frequencyGameControl>();
		offset = curveSpawnerScript.offset;
		this.transform.localRotation = Quaternion.identity;

		curveSpawnerScript.collisionPoints.Add(this.gameObject);
		InvokeRepeating("MovePoint", 0.05f, 0.05f);
	}

	void MovePoint()
	{
		startPos = transform.localPosition;
		var newX = startPos.x - offset;
		Vector3 newPos = new Vector3(newX, startPos.y, startPos.z);

		transform.localPosition = newPos;

		if (transform.localPosition.x < -29)
		{

			
			// Removing index 0 relies on points being added in spawn order and moving at equal
			// speed, so the one crossing the cutoff is the oldest.
			curveSpawnerScript.collisionPoints.RemoveAt(0);
			Destroy(gameObject); //destroys itself

		}
	}
}
