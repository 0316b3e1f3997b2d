// Moves a ground unit through its NavMeshAgent; its first way to the enemy tower is its portal's path from the NavigationCache.
using UnityEngine;

public class NavAgentScript : NavAgentBase
{
	/// <summary>
	/// The paths of the portal that summoned this unit.
	/// </summary>
	public NavigationCache NavigationCache;

	private Vector3? destination;
	private bool isStanding;

	protected override void MoveTo(Vector3 destination, float stopDistance)
	{
		NavMeshAgent agent = this.GetComponent<NavMeshAgent>();
		agent.speed = this.speed;
		agent.stoppingDistance = stopDistance;
		// Stand stops the agent, so it must be resumed before a new order moves it. isStanding
		// keeps Stop and Resume from repeating every frame.
		if (this.isStanding)
		{
			agent.Resume();
			this.isStanding = false;
		}

		// When the destination is unchanged, the current path is kept rather than recomputed every
		// frame.
		if (this.destination == destination)
		{
			return;
		}

		// The cached path starts at the portal, so it serves only a unit that hasn't gone elsewhere yet.
		NavMeshPath path = (this.destination == null && this.NavigationCache != null) ? this.NavigationCache.Find(destination) : null;
		if (path != null)
		{
			agent.SetPath(path);
		}
		else
		{
			agent.SetDestination(destination);
		}

		this.destination = destination;
	}

	protected override void Stand()
	{
		if (!this.isStanding)
		{
			this.GetComponent<NavMeshAgent>().Stop();
			this.isStanding = true;
		}
	}
}
