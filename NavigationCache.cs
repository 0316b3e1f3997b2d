// The paths a portal's units walk, found again by their destination.
using System.Collections.Generic;
using UnityEngine;

public class NavigationCache
{
	/// <summary>
	/// Lookups need an exactly equal Vector3 key. Insert overwrites any path already stored for
	/// that key.
	/// </summary>
	private Dictionary<Vector3, NavMeshPath> paths = new Dictionary<Vector3, NavMeshPath>();

	public void Insert(Vector3 destination, NavMeshPath path)
	{
		this.paths[destination] = path;
	}

	/// <summary>
	/// Finds the path to the destination, or null.
	/// </summary>
	public NavMeshPath Find(Vector3 destination)
	{
		NavMeshPath path;
		this.paths.TryGetValue(destination, out path);
		return path;
	}
}
