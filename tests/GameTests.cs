// Tests of the jobs in a game (shared/jobs.md 9-20) through the start, then of the rules they rest on.
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Units;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void BuildingAPortalPaysAndReplacesTheSite()
    {
        Play.Load("IslandScene");
        var site = Play.Find("Blue Site 1");
        var place = site.transform.position;
        Play.Act("click Blue Site 1", "click Golem Button");
        var portal = Play.Find("GolemPortal Blue(Clone)");
        Assert.NotNull(portal);
        Assert.Equal(place, portal.transform.position);
        Assert.True(site == null);
        Assert.InRange(MainLogic.Instance.Player.Money, 75, 76);
    }

    [Fact]
    public void Probe()
    {
        Play.Load("IslandScene");
        Host.Click(Play.Find("Blue Site 1"));
        Host.Step();
        System.Console.Error.WriteLine("handled " + MainLogic.ClickHasBeenHandled + " sel " + MainLogic.Instance.SelectedObject + " mouse " + Input.GetMouseButton(0));
        System.Console.Error.WriteLine("handled " + MainLogic.ClickHasBeenHandled + " sel " + MainLogic.Instance.SelectedObject);
        Play.Act("click Golem Button", "wait 7");
        foreach (var t in Object.FindObjectsOfType<Transform>())
        {
            System.Console.Error.WriteLine(t.name + " " + t.position);
        }
        System.Console.Error.WriteLine("money " + MainLogic.Instance.Player.Money + " " + Play.Get<dfSprite>("Wizard Button").Opacity + " " + Play.Get<dfSprite>("Golem Button").Opacity);
    }
}
