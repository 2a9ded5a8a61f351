using UnityEngine;

public class FollowPlayer : MonoBehaviour {

	public Vector3 offset;
	public Transform player;

	// Update is called once per frame
	void Update () {
		// Follows every frame with a fixed offset and no bounds.
		transform.position = player.position + offset;
	}
}
