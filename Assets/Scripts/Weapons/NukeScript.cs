/*
 * Runs the nuke explosion on the owning side. After half a second it shakes the main camera with a
 * random offset that fades over time. For DeadlyTime seconds it hits every living object within a
 * blast radius that grows to 8 units, sparing spawn buildings, main buildings and protectors. It
 * counts the kills and reports them to AchievementAccountant once the deadly phase ends.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Achievements;
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Units;
using UnityEngine;

namespace Assets.Scripts.Weapons
{
	class NukeScript : MonoBehaviour
	{
		private const float BlastRadius = 8f;
		private const float DeadlyTime = 5f;

		private float aliveTime;
		private bool hasNuked;
		private int numberDestroyed;

		private Vector3 cameraShake = new Vector3(0, 0, 0);

		// Update is called once per frame
		void Update()
		{
			if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine)
				return;

			aliveTime += Time.deltaTime;

			// Camera shaking.
			if (aliveTime > 0.5f)
			{
				// Shake strength is 1 at 0.5 s, 0.5 at 1.5 s, and about 0.06 at 2.5 s.
				float shakeFactor = 1 / (1 + Mathf.Pow(aliveTime - 0.5f, 4));
				// The previous offset is removed before the new one is added, so the camera
				// jitters around its position instead of drifting.
				Camera.main.transform.position -= cameraShake;
				cameraShake = new Vector3(
					Random.Range(-shakeFactor, shakeFactor),
					Random.Range(-shakeFactor, shakeFactor),
					Random.Range(-shakeFactor, shakeFactor)
				);
				Camera.main.transform.position += cameraShake;
			}

			// The actual damage
			if (aliveTime < DeadlyTime)
			{
				// The radius grows at 8 units per second and reaches its full 8 units after one
				// second.
				float currentBlastRadius = Mathf.Min(BlastRadius, aliveTime * 8);
				List<DestroyableObjectScript> destroyableObjects = DestroyableObjectScript.AliveDestroyableObjects.Where(destroyableObject => destroyableObject.GetComponent<SpawnBuildingScript>() == null && destroyableObject.GetComponent<MainBuildingScript>() == null && destroyableObject.GetComponent<ProtectorScript>() == null).ToList();
				foreach (DestroyableObjectScript destroyableObject in destroyableObjects)
				{
					if ((destroyableObject.transform.position - transform.position).magnitude < currentBlastRadius)
					{
						// 10000 power with no attacker and no bonuses. The kill counter rises only
						// if this hit leaves the object dead.
						destroyableObject.DoAttack(null, 10000, new DamageBonus[0], 0);
						if (destroyableObject.IsDead)
							numberDestroyed++;
					}
				}
			}
			else if (!hasNuked)
			{
				// Reported once, on the first frame after the deadly phase, guarded by hasNuked.
				AchievementAccountant.OnNuke(numberDestroyed);
				hasNuked = true;
			}
		}
	}
}
