// Stand-in for the Daikon Forge GUI toolkit (dfGUI): the controls the game's scripts use, with no drawing;
// a click arrives as the OnMouseDown message and raises Click. Settings are public fields so that Instantiate copies them.
using UnityEngine;

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);

public class dfMouseEventArgs
{
    public dfMouseEventArgs(dfControl source)
    {
    }
}

public class dfControl : MonoBehaviour
{
    public object Tag { get; set; }
    public float Width = 100f;
    public float Height = 30f;
    public Vector3 RelativePosition;
    public bool IsEnabled = true;
    public float Opacity = 1f;

    public event MouseEventHandler Click;

    public dfGUIManager GetManager()
    {
        return Object.FindObjectOfType<dfGUIManager>();
    }

    private void OnMouseDown()
    {
        if (IsEnabled && Click != null)
        {
            Click(this, new dfMouseEventArgs(this));
        }
    }
}

public class dfGUIManager : MonoBehaviour
{
    public Vector2 GetScreenSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }
}

public class dfScrollPanel : dfControl
{
    public dfControl AddPrefab(GameObject prefab)
    {
        GameObject copy = Object.Instantiate(prefab) as GameObject;
        copy.transform.parent = transform;
        return copy.GetComponent<dfControl>();
    }
}

public class dfLabel : dfControl
{
    public string Text;
}

public class dfButton : dfControl
{
    public string Text;
}

public class dfSprite : dfControl
{
    public string SpriteName;
    public Vector3 Position;
}

public class dfPanel : dfControl
{
}

public class dfProgressBar : dfControl
{
    public float Value;
}

public abstract class dfTweenPlayableBase : MonoBehaviour
{
}
