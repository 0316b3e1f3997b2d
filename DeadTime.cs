/*
 * Destroys this game object deadTime seconds after it awakes.
 */
using UnityEngine;

[System.Serializable]
public partial class DeadTime : MonoBehaviour
{
    void Awake()
    { 
        Destroy(gameObject, deadTime);
    }
}
