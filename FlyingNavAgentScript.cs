// Flies a unit straight through the air at its own height, moving its transform itself.
using UnityEngine;

public class FlyingNavAgentScript : NavAgentBase
{
	protected override void MoveTo(Vector3 destination, float stopDistance)
	{
		Vector3 direction = new Vector3(destination.x, this.transform.position.y, destination.z) - this.transform.position;
		float distance = direction.magnitude;
		if (distance <= stopDistance)
		{
			return;
		}

		this.transform.rotation = Quaternion.LookRotation(direction);
		this.transform.position += direction.normalized * Mathf.Min(this.speed * Time.deltaTime, distance - stopDistance);
	}

	protected override void Stand()
	{
	}
}
