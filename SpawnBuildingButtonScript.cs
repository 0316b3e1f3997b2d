/*
 * Drives the build button for one kind of portal. The lock state is read once in Start. Each frame
 * the sprite is dimmed while Player.CanBuild fails or the button is locked, and faded back in
 * otherwise. A click asks the player to build on the selected object. canBuild holds the previous
 * frame's CanBuild result, so the ready effect is spawned only on the frame the button turns
 * usable.
 */
using UnityEngine;
using Assets.Scripts;

public class SpawnBuildingButtonScript : MonoBehaviour 
{
	public GameObject Building;
	public GameObject BuildingRed;
    public GameObject UnitReadyEffectPrefab;

	public bool IsLocked = true;

	private bool canBuild;

	void Start()
	{
		canBuild = true;

		SpawnBuildingScript sbs = this.Building.GetComponent<SpawnBuildingScript>();
		if (sbs != null && Assets.Scripts.MainLogic.Instance.Player != null)
		{
			this.IsLocked = !Assets.Scripts.MainLogic.Instance.Player.HasUnlocked(sbs.UnlockableFeatureName);
		}
	}

    // Update is called once per frame
	void Update()
	{
		dfSprite sprite = transform.GetComponent<dfSprite>();

		if (!Assets.Scripts.MainLogic.Instance.Player.CanBuild(Building) || this.IsLocked)
		{
			sprite.Opacity = 0.5f;
			// Only the CanBuild result is stored, not the lock, so a button that is locked but
			// buildable leaves canBuild true and shows no effect if it is later unlocked.
			canBuild = Assets.Scripts.MainLogic.Instance.Player.CanBuild(Building);
		}
		else
		{
            if (!canBuild && UnitReadyEffectPrefab != null)
            {
                GameObject newGameObject = (GameObject)Instantiate(UnitReadyEffectPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                newGameObject.transform.parent = transform;
                newGameObject.GetComponent<dfSprite>().Position = new Vector3(0, 0, 0);
            }

			if ( sprite.Opacity < 1)
            {
                // Fades in at 3 per second, so from the dimmed 0.5 it reaches full opacity in
                // about a sixth of a second.
                sprite.Opacity += 3f * Time.deltaTime;
            }
			else
			{
				sprite.Opacity = 1.0f;
			}

			canBuild = true;
		}
	}

	/// <summary>
	/// Raises the mouse down event.
	/// </summary>
	void OnMouseDown()
	{
		if (MainLogic.ClickHasBeenHandled)
		{
			return;
		}

		if (!this.IsLocked)
		{
			GameObject newBuilding = MainLogic.Instance.Player.Team == "Blue" ? Building : BuildingRed;

			if (Assets.Scripts.MainLogic.Instance.Player.Build(newBuilding, Assets.Scripts.MainLogic.Instance.SelectedObject))
			{
				MainLogic.Instance.ClearObjectSelection();
			}
		}

		// The click is marked handled even when the button is locked, so it is consumed here for
		// every handler that checks this flag.
		MainLogic.ClickHasBeenHandled = true;
	}
}
