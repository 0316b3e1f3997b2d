// The editor's scenes and prefabs, built from the game's own classes with the field values a scene would hold
// (Unity's scene files are editor data that this repository doesn't hold). Missing art stays blank.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.CombatSystem;
using Assets.Scripts.Units;
using Assets.Scripts.Weapons;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Each of these names is registered to the same non-tutorial play-scene builder, so the four
    /// maps differ only in name. The main menu's levels refer to them by these exact names.
    /// </summary>
    public static readonly string[] Maps = { "IslandScene", "RoundIslandScene", "ThreeLanesScene", "BridgeCrossingScene" };

    /// <summary>The unit kinds: ComputerAi's names, hit points, experience points, portal cost, and whether it flies.</summary>
    private static readonly (string Kind, int HitPoints, int ExperiencePoints, int Cost, bool Flies)[] Kinds =
    {
        ("Golem", 300, 20, 25, false),
        ("Necromancer", 150, 20, 35, false),
        ("VampireBat", 100, 15, 35, true),
        ("EvilEye", 100, 20, 40, true),
        ("AcidBug", 150, 20, 40, false),
        ("DragonBug", 200, 25, 50, false),
        ("Wizard", 150, 25, 50, false),
        ("Warior", 250, 20, 35, false),
        ("Gunner", 150, 20, 45, false)
    };

    /// <summary>
    /// Holds prefabs keyed by their GameObject name, filled by Prefab. Later builders look earlier
    /// entries up by name (Bolt reads "Impact", Unit reads "Dust", "Death" and the bolts), so
    /// MakePrefabs has to create a prefab before anything that refers to it. A second prefab with
    /// the same name replaces the first entry.
    /// </summary>
    private static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

    /// <summary>Makes the prefabs once and registers every scene with the engine.</summary>
    public static void Register()
    {
        // Count stays zero until MakePrefabs has run, so a second call to Register skips
        // rebuilding the prefabs but still repeats every RegisterLevel call.
        if (Prefabs.Count == 0)
        {
            // The scene builders index Prefabs directly, so this has to run before any level is
            // built, or their lookups throw KeyNotFoundException.
            Host.Build(MakePrefabs);
        }

        Host.RegisterLevel(MainMenuLogic.MainMenuSceneName, BuildMainMenu);
        foreach (var map in Maps)
        {
            // The lambda ignores map, so every map name gets the same scene; TutorialScene differs
            // only by the tutorial flag.
            Host.RegisterLevel(map, () => BuildPlayScene(false));
        }

        Host.RegisterLevel("TutorialScene", () => BuildPlayScene(true));
        Host.RegisterLevel("UnitTesterScene", BuildUnitTester);
    }

    /// <summary>
    /// The position is set before the parent is, so it is given in world coordinates rather than as
    /// an offset from the parent.
    /// </summary>
    private static GameObject Make(string name, Vector3 position, GameObject parent = null)
    {
        var o = new GameObject(name);
        o.transform.position = position;
        if (parent != null)
        {
            o.transform.parent = parent.transform;
        }

        return o;
    }

    /// <summary>
    /// Runs the optional setter on the new component before returning it, so a setter can itself
    /// call Add and Make on the same object, as Unit's setters do for Animator and the audio
    /// children.
    /// </summary>
    private static T Add<T>(GameObject o, Action<T> set = null) where T : Component, new()
    {
        var component = o.AddComponent<T>();
        if (set != null)
        {
            set(component);
        }

        return component;
    }

    /// <summary>
    /// Stores the result of Host.MakePrefab under o's name but returns o itself. The callers that
    /// use the return value (Effect, Bolt, Weapon, Unit) therefore hand back the object they built;
    /// for example, a portal's SpawnObject is the object Unit built.
    /// </summary>
    private static GameObject Prefab(GameObject o)
    {
        Prefabs[o.name] = Host.MakePrefab(o);
        return o;
    }

    /// <summary>
    /// The given deadTime goes to DeadTime, for example 2 for Impact and 10 for Death. Passing lit
    /// adds a Light with Light_Variation at maxIntensity 3, which in MakePrefabs happens only for
    /// Explosion.
    /// </summary>
    private static GameObject Effect(string name, float deadTime, bool lit = false)
    {
        var o = Make(name, Vector3.zero);
        Add<DeadTime>(o, d => d.deadTime = deadTime);
        Add<ParticleSystem>(o);
        if (lit)
        {
            Add<Light>(o);
            Add<Light_Variation>(o, l => l.maxIntensity = 3);
        }

        return Prefab(o);
    }

    /// <summary>
    /// This reads Prefabs["Impact"], so Effect("Impact") has to come first. damageTime stays 0
    /// except for Acid Bolt, which gets 3.
    /// </summary>
    private static GameObject Bolt(string name, int attackPower, float damageTime = 0)
    {
        var o = Make(name, Vector3.zero);
        Add<SpellBoltScript>(o, b => { b.AttackPower = attackPower; b.DamageTime = damageTime; b.ImpactObject = Prefabs["Impact"]; });
        Add<AudioSource>(o);
        Add<NetworkView>(o);
        Add<ParticleSystem>(Make("Sparks", Vector3.zero, o));
        return Prefab(o);
    }

    /// <summary>
    /// Each weapon gets a Beam child with a LineRenderer. set may be null, as for Nuke, which
    /// leaves the script's own field values.
    /// </summary>
    private static GameObject Weapon<T>(string name, Action<T> set = null) where T : MonoBehaviour, new()
    {
        var o = Make(name, Vector3.zero);
        Add(o, set);
        Add<NetworkView>(o);
        Add<LineRenderer>(Make("Beam", Vector3.zero, o));
        return Prefab(o);
    }

    /// <summary>
    /// Order matters here: effects come before bolts, bolts and weapons before the units that look
    /// them up, Nuke before its designator, and each team's unit before its portal.
    /// </summary>
    private static void MakePrefabs()
    {
        Effect("Impact", 2);
        Effect("Explosion", 3, true);
        Effect("Death", 10);
        Effect("Dust", 2);
        Effect("Shield", 8);
        Bolt("Tower Bolt", 20);
        Bolt("Protector Bolt", 15);
        Bolt("Necromancer Bolt", 30);
        Bolt("Bat Bolt", 15);
        Bolt("Acid Bolt", 40, 3);
        Weapon<GunShotScript>("Gun Shot", s => s.AttackPower = 25);
        // EnemyName is written in the same form as the first word of the unit names built below,
        // "GolemUnit" for "GolemUnit Red".
        Weapon<DragonBreathScript>("Dragon Breath", s => { s.AttackPower = 10; s.DamageBonuses = new[] { new DamageBonus { EnemyName = "GolemUnit", Factor = 2 } }; });
        Weapon<LightningSpellScript>("Lightning", s => s.AttackPower = 40);
        Weapon<LifeDrainSpellScript>("Life Drain", s => s.AttackPower = 25);
        Weapon<NukeScript>("Nuke");
        var designator = Make("Nuke Designator", Vector3.zero);
        // The setter runs before Prefab(designator), so the designator is registered with
        // NukePrefab, Red Dot and Circle already in place.
        Add<NukeDesignatorScript>(designator, n =>
        {
            n.NukePrefab = Prefabs["Nuke"];
            n.RedDot = Make("Red Dot", Vector3.zero, designator);
            n.Circle = Make("Circle", Vector3.zero, designator);
        });
        Prefab(designator);
        var ready = Make("Unit Ready Effect", Vector3.zero);
        Add<dfSprite>(ready);
        Add<DeadTime>(ready, d => d.deadTime = 1);
        Prefab(ready);

        // Nine kinds for two teams give eighteen unit prefabs and eighteen portals, named like
        // "GolemUnit Blue" and "GolemPortal Red". Portals, the buttons and the unit tester look
        // them up by these exact names.
        foreach (var team in new[] { "Blue", "Red" })
        {
            foreach (var kind in Kinds)
            {
                var unit = Unit(kind.Kind + "Unit " + team, team, kind.HitPoints, kind.ExperiencePoints, kind.Flies);
                var portal = Make(kind.Kind + "Portal " + team, Vector3.zero);
                Add<DestroyableObjectScript>(portal, d => { d.Team = team; d.HitPoints = d.MaxHitPoints = 400; });
                // Upgrade costs are two, three and four times the build cost; Golem at 25 gives
                // 50, 75 and 100.
                Add<SpawnBuildingScript>(portal, s => { s.SpawnObject = unit; s.BuildCost = kind.Cost; s.UpgradeCost = new[] { kind.Cost * 2, kind.Cost * 3, kind.Cost * 4 }; });
                Add<SpawnFadeScript>(portal);
                Add<Renderer>(portal);
                Add<Collider>(portal, c => c.size = new Vector3(3, 3, 3));
                Add<NetworkView>(portal);
                Prefab(portal);
            }
        }
    }

    private static GameObject Unit(string name, string team, int hitPoints, int experiencePoints, bool flies)
    {
        var o = Make(name, Vector3.zero);
        Add<DestroyableObjectScript>(o, d => { d.Team = team; d.HitPoints = d.MaxHitPoints = hitPoints; });
        UnitScript unit;
        // The switch key is the name before the first space, "VampireBatUnit" from "VampireBatUnit
        // Red". Any first word not listed falls to the default and gets a GunnerScript, which
        // among the Kinds happens only for Gunner.
        switch (name.Split(' ')[0])
        {
            case "GolemUnit":
                unit = Add<GolemScript>(o, s =>
                {
                    s.Animator = Add<Animator>(o);
                    s.DamageBonuses = new[] { new DamageBonus { EnemyName = "WizardUnit", Factor = 2 } };
                    s.GroundAttackDustPrefab = Prefabs["Dust"];
                    s.PunchAudioSource = Add<AudioSource>(Make("Punch", Vector3.zero, o));
                    s.StompAudioSource = Add<AudioSource>(Make("Stomp", Vector3.zero, o));
                });
                break;
            case "NecromancerUnit":
                unit = Add<NecromancerScript>(o, s =>
                {
                    s.Animator = Add<Animator>(o);
                    s.SpellBoltPrefab = Prefabs["Necromancer Bolt"];
                    s.LifeDrainSpellPrefab = Prefabs["Life Drain"];
                    s.ShieldSpellPrefab = Prefabs["Shield"];
                    s.ClothAddon = Make("Cloth", Vector3.zero, o);
                    s.LegsAddon = Make("Legs", Vector3.zero, o);
                    s.SpellHand = Make("Spell Hand", new Vector3(0.5f, 1.5f, 0.5f), o);
                });
                break;
            case "VampireBatUnit":
                unit = Add<VampireBatScript>(o, s => { s.Animation = Add<Animation>(o); s.SpellBoltPrefab = Prefabs["Bat Bolt"]; });
                break;
            case "EvilEyeUnit":
                unit = Add<EvilEyeScript>(o, s => { s.Animation = Add<Animation>(o); s.AttackPower = 60; s.ExplodeObject = Prefabs["Explosion"]; });
                break;
            case "AcidBugUnit":
                unit = Add<AcidBugScript>(o, s => { s.Animator = Add<Animator>(o); s.SpellBoltPrefab = Prefabs["Acid Bolt"]; });
                break;
            case "DragonBugUnit":
                unit = Add<DragonBugScript>(o, s => { s.Animation = Add<Animation>(o); s.DragonBreathPrefab = Prefabs["Dragon Breath"]; });
                break;
            case "WizardUnit":
                unit = Add<WizardScript>(o, s =>
                {
                    s.Animation = Add<Animation>(o);
                    s.LightningPrefab = Prefabs["Lightning"];
                    s.StaffObject = Make("Staff", new Vector3(0.5f, 2.5f, 0), o);
                });
                break;
            case "WariorUnit":
                unit = Add<WarriorScript>(o, s =>
                {
                    s.Animation = Add<Animation>(o);
                    s.DamageBonuses = new[] { new DamageBonus { EnemyName = "NecromancerUnit", Factor = 2 } };
                    s.SwordSmallSwingAudioSource = Add<AudioSource>(Make("Small Swing", Vector3.zero, o));
                    s.SwordStabAudioSource = Add<AudioSource>(Make("Stab", Vector3.zero, o));
                    s.SwordLargeSwingAudioSource = Add<AudioSource>(Make("Large Swing", Vector3.zero, o));
                });
                break;
            default:
                unit = Add<GunnerScript>(o, s =>
                {
                    s.Animation = Add<Animation>(o);
                    s.GunShotPrefab = Prefabs["Gun Shot"];
                    s.Gun = Make("Gun", new Vector3(0.3f, 1.2f, 0.5f), o);
                });
                break;
        }

        // These are set after the switch, on whichever script it chose, so every kind gets its
        // experience points and the Death effect.
        unit.ExperiencePoints = experiencePoints;
        unit.DeathObject = Prefabs["Death"];
        NavAgentBase agent;
        // Flying kinds (VampireBat, EvilEye) get only FlyingNavAgentScript. Ground kinds first get
        // a NavMeshAgent at speed 2.5, so it is already on the object when NavAgentScript is
        // added.
        if (flies)
        {
            agent = Add<FlyingNavAgentScript>(o);
        }
        else
        {
            Add<NavMeshAgent>(o, a => a.speed = 2.5f);
            agent = Add<NavAgentScript>(o);
        }

        agent.speed = 2.5f;
        // IsMelee is read from the script just chosen. Melee units attack at 2.5 and stop at 1.5,
        // ranged ones at 10 and 8, so a unit stops 1 or 2 units inside its attack range.
        agent.AttackDistance = unit.IsMelee ? 2.5f : 10;
        agent.StopDistance = unit.IsMelee ? 1.5f : 8;
        Add<Collider>(o, c => { c.center = new Vector3(0, 1, 0); c.size = new Vector3(1, 2, 1); });
        Add<AudioSource>(o);
        Add<NetworkView>(o);
        return Prefab(o);
    }

    /// <summary>
    /// The look direction runs from the camera to (x, 0, 0.001) at its own x. Main Camera at (0,
    /// 30, -30) looks down 45 degrees at the origin, and Player Fort Camera at (-40, 20, -20) looks
    /// at (-40, 0, 0). The 0.001 keeps the direction off straight down when z is 0.
    /// </summary>
    private static GameObject Camera(string name, Vector3 position, bool main = false)
    {
        var o = Make(name, position);
        o.transform.rotation = Quaternion.LookRotation(new Vector3(0, -position.y, 0.001f - position.z));
        Add<Camera>(o);
        if (main)
        {
            // Only the camera made with main true gets this tag, so the tutorial's extra cameras
            // are not tagged MainCamera.
            o.tag = "MainCamera";
        }

        return o;
    }

    /// <summary>
    /// This builds the fortress at (x, 0, 0) with 2000 hit points and, unless protector is false, a
    /// Protector with 800 at (0.8x, 0, 6); for Blue at -40 that is (-32, 0, 6).
    /// </summary>
    private static void Tower(string team, float x, bool protector = true)
    {
        var fortress = Make(team + " Fortress", new Vector3(x, 0, 0));
        Add<DestroyableObjectScript>(fortress, d => { d.Team = team; d.HitPoints = d.MaxHitPoints = 2000; });
        Add<MainBuildingScript>(fortress, m =>
        {
            m.SpellBoltPrefab = Prefabs["Tower Bolt"];
            m.NukeDesignatorPrefab = Prefabs["Nuke Designator"];
            m.ShieldSpellPrefab = Prefabs["Shield"];
        });
        Add<Collider>(fortress, c => { c.center = new Vector3(0, 5, 0); c.size = new Vector3(6, 10, 6); });
        Add<NetworkView>(fortress);
        if (protector)
        {
            var tower = Make(team + " Protector", new Vector3(x * 0.8f, 0, 6));
            Add<DestroyableObjectScript>(tower, d => { d.Team = team; d.HitPoints = d.MaxHitPoints = 800; });
            Add<ProtectorScript>(tower, p =>
            {
                // Make takes world coordinates, so the staff sits 6 above the tower at its own x
                // and z: (-32, 6, 6) for Blue.
                p.StaffObject = Make("Staff", new Vector3(x * 0.8f, 6, 6), tower);
                p.SpellPrefab = Prefabs["Protector Bolt"];
                p.BoltAudioSource = Add<AudioSource>(tower);
            });
            Add<Collider>(tower, c => { c.center = new Vector3(0, 3, 0); c.size = new Vector3(2, 6, 2); });
            Add<NetworkView>(tower);
        }
    }

    /// <summary>
    /// This returns the team's nine portal prefabs in Kinds order, so index 0 is the Golem portal.
    /// The tutorial's Take(4) gives Golem, Necromancer, VampireBat and EvilEye.
    /// </summary>
    private static List<GameObject> Portals(string team)
    {
        return Kinds.Select(k => Prefabs[k.Kind + "Portal " + team]).ToList();
    }

    /// <summary>
    /// A tutorial scene gets no Protector towers, and a TutorialScript in place of ComputerAi.
    /// </summary>
    private static void BuildPlayScene(bool tutorial)
    {
        Add<MainLogic>(Make("MainLogic", Vector3.zero));
        var camera = Camera("Main Camera", new Vector3(0, 30, -30), true);
        Add<Collider>(Make("Ground", new Vector3(0, -0.5f, 0)), c => c.size = new Vector3(200, 1, 200));
        Tower("Blue", -40, !tutorial);
        Tower("Red", 40, !tutorial);
        foreach (var team in new[] { "Blue", "Red" })
        {
            for (var i = 1; i <= 3; i++)
            {
                // Each team gets three sites at x -25 for Blue or 25 for Red, and z = (i - 2) *
                // 12, which is -12, 0 and 12.
                var site = Make(team + " Site " + i, new Vector3(team == "Blue" ? -25 : 25, 0, (i - 2) * 12));
                Add<ConstructionSiteScript>(site, s => { s.Team = team; s.Totem = Make("Totem", site.transform.position, site); });
                Add<Collider>(site, c => c.size = new Vector3(3, 3, 3));
            }
        }

        foreach (var kind in Kinds)
        {
            // There is one button per kind, each holding both teams' portal prefabs; its sprite
            // name is the kind plus "_Icon", as in "Golem_Icon".
            var button = Make(kind.Kind + " Button", Vector3.zero);
            Add<dfSprite>(button, s => s.SpriteName = kind.Kind + "_Icon");
            Add<SpawnBuildingButtonScript>(button, b =>
            {
                b.Building = Prefabs[kind.Kind + "Portal Blue"];
                b.BuildingRed = Prefabs[kind.Kind + "Portal Red"];
                b.UnitReadyEffectPrefab = Prefabs["Unit Ready Effect"];
            });
        }

        if (tutorial)
        {
            Add<TutorialScript>(Make("Tutorial", Vector3.zero), t =>
            {
                t.SceneCamera = camera.GetComponent<Camera>();
                // The initial camera copies the main camera's position as it is when the tutorial
                // is built.
                t.InitialCamera = Camera("Initial Camera", camera.transform.position).GetComponent<Camera>();
                t.PlayerFortCamera = Camera("Player Fort Camera", new Vector3(-40, 20, -20)).GetComponent<Camera>();
                t.EnemyFortCamera = Camera("Enemy Fort Camera", new Vector3(40, 20, -20)).GetComponent<Camera>();
                t.ConstructionSiteCamera = Camera("Construction Site Camera", new Vector3(-25, 15, -15)).GetComponent<Camera>();
                t.SpawnBuildingBluePrefab = Prefabs["GolemPortal Blue"];
                t.SpawnBuildingRedPrefabs = Portals("Red").Take(4).ToList();
            });
        }
        else
        {
            // The AI plays Red with all nine Red portals, while the buttons offer the same kinds
            // to Blue.
            Add<ComputerAi>(Make("ComputerAI", Vector3.zero), c => { c.Team = "Red"; c.Buildings = Portals("Red"); });
        }
    }

    private static void BuildUnitTester()
    {
        Add<MainLogic>(Make("MainLogic", Vector3.zero));
        Camera("Main Camera", new Vector3(0, 30, -30), true);
        // Both fortresses stand at x -500 and 500 without protectors. UnitTester gets each team's
        // unit prefabs in Kinds order, plus the Blue portals.
        Tower("Blue", -500, false);
        Tower("Red", 500, false);
        Add<UnitTester>(Make("UnitTester", Vector3.zero), u =>
        {
            u.RedUnits = Kinds.Select(k => Prefabs[k.Kind + "Unit Red"]).ToList();
            u.BlueUnits = Kinds.Select(k => Prefabs[k.Kind + "Unit Blue"]).ToList();
            u.UnitPortals = Portals("Blue");
        });
    }

    /// <summary>
    /// Builds a list-item prefab: a panel 120 high with one dfLabel child per label, an Icon
    /// sprite, and either a progress bar (icon MedalAwardGold) or an Unlock button (icon null). It
    /// calls Host.MakePrefab directly, so the template is not stored in Prefabs, and the caller
    /// gets MakePrefab's result rather than the built object.
    /// </summary>
    private static GameObject ItemTemplate(string name, string[] labels, bool progressBar)
    {
        var item = Make(name, Vector3.zero);
        Add<dfPanel>(item, p => p.Height = 120);
        foreach (var label in labels)
        {
            Add<dfLabel>(Make(label, Vector3.zero, item));
        }

        Add<dfSprite>(Make("Icon", Vector3.zero, item), s => s.SpriteName = progressBar ? "MedalAwardGold" : null);
        if (progressBar)
        {
            Add<dfProgressBar>(Make("Progress Bar", Vector3.zero, item));
        }
        else
        {
            Add<dfButton>(Make("Buy Button", Vector3.zero, item), b => b.Text = "Unlock");
        }

        return Host.MakePrefab(item);
    }

    private static void BuildMainMenu()
    {
        Add<dfGUIManager>(Make("UI Root", Vector3.zero));
        Camera("Main Camera", new Vector3(0, 10, -10), true);
        var menu = Make("MainMenu", Vector3.zero);
        Add<MainMenuLogic>(menu, m =>
        {
            // Tutorial and Island are always listed; the other three take their text and
            // UnlockableFeatureName from Unlockables through Map. Each PlaySceneName matches a
            // name Register gives a builder.
            m.Levels = new List<MainMenuLogic.Level>
            {
                new MainMenuLogic.Level { Description = "Learn how to play Tug of Magic.", PlaySceneName = "TutorialScene" },
                new MainMenuLogic.Level { Description = "An island where two towers face each other.", PlaySceneName = "IslandScene", CanSelectDifficulty = true },
                Map(Unlockables.RoundIsland, "RoundIslandScene"),
                Map(Unlockables.ThreeLanes, "ThreeLanesScene"),
                Map(Unlockables.BridgeCrossing, "BridgeCrossingScene")
            };
            m.UnlockSound = Add<AudioSource>(Make("Unlock Sound", Vector3.zero, menu));
            m.SwitchLevelSound = Add<AudioSource>(Make("Switch Level Sound", Vector3.zero, menu));
            m.UnlockableItemsScrollPanel = Add<dfScrollPanel>(Make("Unlocks Panel", Vector3.zero));
            m.AchievementItemsScrollPanel = Add<dfScrollPanel>(Make("Achievements Panel", Vector3.zero));
            m.UnlockableItemTemplatePrefab = ItemTemplate("Unlockable Item", new[] { "Title", "XP cost", "Requirements", "Description" }, false);
            m.AchievementItemTemplatePrefab = ItemTemplate("Achievement Item", new[] { "Title", "Reward", "Description", "Progress Text" }, true);
            m.UpgradesButtonGlowObject = Make("Upgrades Button Glow", Vector3.zero);
        });
    }

    /// <summary>
    /// The description joins the feature's title and description with ": ", so a title "A" and a
    /// description "B" give "A: B".
    /// </summary>
    private static MainMenuLogic.Level Map(Unlockables.UnlockableFeature feature, string scene)
    {
        return new MainMenuLogic.Level
        {
            Description = feature.Title + ": " + feature.Description,
            PlaySceneName = scene,
            CanSelectDifficulty = true,
            UnlockableFeatureName = feature.FeatureName
        };
    }
}
