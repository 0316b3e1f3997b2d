/*
 * Adds no behaviour beyond UnitScript; its Start and Update are empty.
 */
using Assets.Scripts.Units;
using UnityEngine;

public class BuildingScript : UnitScript
{
    void Start()
    {

    }

    void Update()
    {

    }
}
