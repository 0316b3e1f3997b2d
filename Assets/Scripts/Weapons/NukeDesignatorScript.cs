/*
 * Shows a nuke targeting marker for TargetTime seconds, then counts down DropTime seconds before
 * spawning the nuke. The blinking red dot and the shrinking circle run on every peer. Only the
 * owner moves the marker to where the main camera's forward ray hits and, once both phases have
 * passed, spawns NukePrefab at the marker and destroys it.
 */
using Assets.Scripts.Achievements;
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Units;
using UnityEngine;

namespace Assets.Scripts.Weapons
{
	class NukeDesignatorScript : MonoBehaviour
	{
		private const float TargetTime = 10f;
		private const float DropTime = 3f;

		public GameObject NukePrefab;

		private float aliveTime;
		public GameObject RedDot;
		public GameObject Circle;
		private float circleSize;
		private float initialSize;

		// Use this for initialization
		void Start()
		{
			// The circle's starting x scale is used as the uniform size it shrinks from.
			initialSize = Circle.transform.localScale.x;
		}

		// Update is called once per frame
		void Update()
		{
			aliveTime += Time.deltaTime;

			if (RedDot != null)
			{
				// The mask 50 keeps the bits worth 2, 16 and 32, and the result is below 25
				// exactly when the 32 bit is clear. So the dot toggles every 0.32 s of the
				// hundredths count.
				bool enableDot = ((int)(aliveTime * 100) & 50) < 25;
				RedDot.gameObject.SetActive(enableDot);
			}

			if (Circle != null && aliveTime > TargetTime)
			{
				// The circle shrinks linearly from initialSize to zero over DropTime: 1.5 s into a
				// 3 s drop, it is at half size.
				circleSize = initialSize * (1 - (aliveTime - TargetTime) / DropTime);
				Circle.transform.localScale = new Vector3(circleSize, circleSize, circleSize);
			}

			// Everything below is owner-only, so other peers show the visuals without moving the
			// marker or spawning the nuke.
			if (PlayHelper.Instance.IsNetworkPlay && !networkView.isMine)
				return;

			RaycastHit hit;
			if (aliveTime < TargetTime && Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit))
			{
				transform.position = hit.point;
			}

			if (aliveTime > TargetTime + DropTime)
			{
				if (NukePrefab != null)
				{
					PlayHelper.Instance.UnifiedInstantiate(null, NukePrefab, transform.position, Quaternion.identity);
				}
				PlayHelper.Instance.UnifiedDestroy(this.gameObject);
			}

		}
	}
}
