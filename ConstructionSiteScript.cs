using UnityEngine;
using Assets.Scripts;

/// <summary>
/// Implements behavior of a construction site for a totem.
/// </summary>
public class ConstructionSiteScript : MonoBehaviour {

    #region Fields
    public GameObject Totem;
    public string Team;
    /// <summary>
    /// OnMouseDown only raises this flag. The click is acted on in Update, where the building, team
    /// and already-handled checks run.
    /// </summary>
    private bool shallHandleMouseDown;
    #endregion Fields

    #region Unity overrides
    // Use this for initialization
    void Start () {
        
    }

    // Update is called once per frame
    void Update ()
	{
	    if (this.shallHandleMouseDown)
	    {
	        // Cleared before the checks, so a refused click is dropped rather than tried again
	        // next frame.
	        this.shallHandleMouseDown = false;

            if (!MainLogic.Instance.IsBuildingEnabled)
            {
                return;
            }

	        if (this.Team != MainLogic.Instance.Player.Team)
	        {
	            return;
	        }

	        if (MainLogic.ClickHasBeenHandled)
	        {
	            return;
	        }

            MainLogic.Instance.SelectConstructionSite(this.gameObject, this.Totem);
	        // Marks the click as taken for the other click handlers that check
	        // MainLogic.ClickHasBeenHandled.
	        MainLogic.ClickHasBeenHandled = true;
	    }
    }

    private void OnMouseDown()
    {
        this.shallHandleMouseDown = true;
    }

    #endregion Unity overrides
}
