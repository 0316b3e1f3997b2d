/*
 * Defines the catalog of purchasable features as shared static UnlockableFeature instances: maps,
 * spells, unit types and per-unit upgrade levels. It also provides an array listing them all and a
 * name lookup. Unit scripts refer to entries directly, for example returning
 * Unlockables.Wizard.FeatureName or Unlockables.WizardLevel1. A stored name is resolved back to
 * its entry through Find, which matches on FeatureName. Static field initializers run in textual
 * order, so every entry already exists when UnlockableFeatures is built from them at the end.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public class Unlockables
    {
        /// <summary>
        /// Plain record with public, assignable fields. Each static entry is a single shared
        /// object, so changing one of its fields at run time changes it for every reader.
        /// </summary>
        public class UnlockableFeature
        {
            /// <summary>
            /// This is the key Find compares with case-sensitive string equality; each entry here
            /// sets it to the same text as its field name. If two entries shared a FeatureName,
            /// Find would only ever return the one earlier in UnlockableFeatures.
            /// </summary>
            public string FeatureName;
            public string Title;
            public string Description;
            /// <summary>
            /// Holds a name string rather than an image; nothing in this class resolves it.
            /// </summary>
            public string Icon;
            /// <summary>
            /// Cost and LevelRequirement are only stored here; nothing in this class checks them
            /// against anything.
            /// </summary>
            public int Cost;
            public int LevelRequirement;
        }

        /// <summary>
        /// The three maps rise together in cost and level: 5000 at level 3, 15000 at level 5 and
        /// 20000 at level 7.
        /// </summary>
        public static UnlockableFeature RoundIsland = new UnlockableFeature()
        {
            FeatureName = "RoundIsland",
            Title = "Round Island",
            Description = "A few portals surround the town center. Strike at night and win the rulership of the town.",
            Icon = "RoundIsland Icon",
            Cost = 5000,
            LevelRequirement = 3
        };

        public static UnlockableFeature ThreeLanes = new UnlockableFeature()
        {
            FeatureName = "ThreeLanes",
            Title = "Three Lanes",
            Description = "The town is divided by water basins. Choose your strategy wisely in this three lane map.",
            Icon = "ThreeLanes Icon",
            Cost = 15000,
            LevelRequirement = 5
        };

        public static UnlockableFeature BridgeCrossing = new UnlockableFeature()
        {
            FeatureName = "BridgeCrossing",
            Title = "Bridge Crossing",
            Description = "The bridge crossing map is a battle with a choke point at the middle.",
            Icon = "BridgeCrossing Icon",
            Cost = 20000,
            LevelRequirement = 7
        };

        /// <summary>
        /// At 2000, this is the cheapest of the four entries that require level 2; the other three
        /// are unit unlocks.
        /// </summary>
        public static UnlockableFeature Nuke = new UnlockableFeature()
        {
            FeatureName = "Nuke",
            Title = "Mass Destruction",
            Description = "One very powerful weapon of mass destruction. Use it with caution!",
            Icon = "NukeButton",
            Cost = 2000,
            LevelRequirement = 2
        };

        /// <summary>
        /// This is the only entry at level 1 that is not a first-level unit upgrade.
        /// </summary>
        public static UnlockableFeature Crystal = new UnlockableFeature()
        {
            FeatureName = "Crystal",
            Title = "Crystal",
            Description = "Increases income by 20 %.",
            Icon = "Crystal_Icon",
            Cost = 5000,
            LevelRequirement = 1
        };

        /// <summary>
        /// At 500, this is the cheapest entry apart from the three 250-cost first upgrades.
        /// </summary>
        public static UnlockableFeature MassShield = new UnlockableFeature()
        {
            FeatureName = "MassShield",
            Title = "Divine Shield",
            Description = "One sheild of divine protection to all your units.",
            Icon = "Shield Icon",
            Cost = 500,
            LevelRequirement = 3
        };

        /// <summary>
        /// The Golem, Necromancer and Vampire Bat upgrade chains use identical numbers: 250 at
        /// level 1, 2000 at level 3 and 5000 at level 6.
        /// </summary>
        public static UnlockableFeature GolemLevel1 = new UnlockableFeature()
        {
            FeatureName = "GolemLevel1",
            Title = "Golem Upgrade Level 1",
            Description = "Golem upgrade to improve its health.",
            Icon = "Golem_Icon",
            Cost = 250,
            LevelRequirement = 1
        };

        public static UnlockableFeature GolemLevel2 = new UnlockableFeature()
        {
            FeatureName = "GolemLevel2",
            Title = "Golem Upgrade Level 2",
            Description = "Golem upgraded with ground shake attack that temporarily disorients enemies.",
            Icon = "Golem_Icon",
            Cost = 2000,
            LevelRequirement = 3
        };

        public static UnlockableFeature GolemLevel3 = new UnlockableFeature()
        {
            FeatureName = "GolemLevel3",
            Title = "Golem Upgrade Level 3",
            Description = "Golem upgrade with more powerful attacks.",
            Icon = "Golem_Icon",
            Cost = 5000,
            LevelRequirement = 6
        };

        public static UnlockableFeature NecromancerLevel1 = new UnlockableFeature()
        {
            FeatureName = "NecromancerLevel1",
            Title = "Necromancer Upgrade Level 1",
            Description = "Necromancer upgrade with life drain spell.",
            Icon = "Necromancer_Icon",
            Cost = 250,
            LevelRequirement = 1
        };

        public static UnlockableFeature NecromancerLevel2 = new UnlockableFeature()
        {
            FeatureName = "NecromancerLevel2",
            Title = "Necromancer Upgrade Level 2",
            Description = "Necromancer upgrade to shield wounded friends from damage.",
            Icon = "Necromancer_Icon",
            Cost = 2000,
            LevelRequirement = 3
        };

        public static UnlockableFeature NecromancerLevel3 = new UnlockableFeature()
        {
            FeatureName = "NecromancerLevel3",
            Title = "Necromancer Upgrade Level 3",
            Description = "Necromancer upgrade to improve its life drain spell.",
            Icon = "Necromancer_Icon",
            Cost = 5000,
            LevelRequirement = 6
        };

        public static UnlockableFeature VampireBatLevel1 = new UnlockableFeature()
        {
            FeatureName = "VampireBatLevel1",
            Title = "Vampire Bat Upgrade Level 1",
            Description = "Vampire Bat upgrade to improve its attack.",
            Icon = "VampireBat_Icon",
            Cost = 250,
            LevelRequirement = 1
        };

        public static UnlockableFeature VampireBatLevel2 = new UnlockableFeature()
        {
            FeatureName = "VampireBatLevel2",
            Title = "Vampire Bat Upgrade Level 2",
            Description = "Vampire Bat upgrade to increase their attack distance.",
            Icon = "VampireBat_Icon",
            Cost = 2000,
            LevelRequirement = 3
        };

        public static UnlockableFeature VampireBatLevel3 = new UnlockableFeature()
        {
            FeatureName = "VampireBatLevel3",
            Title = "Vampire Bat Upgrade Level 3",
            Description = "Vampire Bat upgrade to improve its health.",
            Icon = "VampireBat_Icon",
            Cost = 5000,
            LevelRequirement = 6
        };

        /// <summary>
        /// Evil Eye upgrades start at level 5, above the Evil Eye unit's own requirement of 2. They
        /// cost 1500, 4000 and 8000 at levels 5, 7 and 9.
        /// </summary>
        public static UnlockableFeature EvilEyeLevel1 = new UnlockableFeature()
        {
            FeatureName = "EvilEyeLevel1",
            Title = "Evil Eye Upgrade Level 1",
            Description = "Evil Eye upgrade to improve its attack power.",
            Icon = "EvilEye_Icon",
            Cost = 1500,
            LevelRequirement = 5
        };

        public static UnlockableFeature EvilEyeLevel2 = new UnlockableFeature()
        {
            FeatureName = "EvilEyeLevel2",
            Title = "Evil Eye Upgrade Level 2",
            Description = "Evil Eye upgrade to increase its blast radius.",
            Icon = "EvilEye_Icon",
            Cost = 4000,
            LevelRequirement = 7
        };

        public static UnlockableFeature EvilEyeLevel3 = new UnlockableFeature()
        {
            FeatureName = "EvilEyeLevel3",
            Title = "Evil Eye Upgrade Level 3",
            Description = "Evil Eye upgrade to tripple its health and increase its blast radius even more.",
            Icon = "EvilEye_Icon",
            Cost = 8000,
            LevelRequirement = 9
        };

        /// <summary>
        /// Dragon Bug upgrades cost 3000, 5000 and 10000 at levels 6, 8 and 11. Level 11 is the
        /// highest requirement in the catalog.
        /// </summary>
        public static UnlockableFeature DragonBugLevel1 = new UnlockableFeature()
        {
            FeatureName = "DragonBugLevel1",
            Title = "Dragon Bug Upgrade Level 1",
            Description = "Dragon Bug upgrade to improve its health.",
            Icon = "DragonBug_Icon",
            Cost = 3000,
            LevelRequirement = 6
        };

        public static UnlockableFeature DragonBugLevel2 = new UnlockableFeature()
        {
            FeatureName = "DragonBugLevel2",
            Title = "Dragon Bug Upgrade Level 2",
            Description = "Dragon Bug upgrade to increase the heat of its dragon breath.",
            Icon = "DragonBug_Icon",
            Cost = 5000,
            LevelRequirement = 8
        };

        public static UnlockableFeature DragonBugLevel3 = new UnlockableFeature()
        {
            FeatureName = "DragonBugLevel3",
            Title = "Dragon Bug Upgrade Level 3",
            Description = "Dragon Bug upgrade to increase the heat radius of its attack.",
            Icon = "DragonBug_Icon",
            Cost = 10000,
            LevelRequirement = 11
        };

        /// <summary>
        /// Acid Bug has only this single upgrade level.
        /// </summary>
        public static UnlockableFeature AcidBugLevel1 = new UnlockableFeature()
        {
            FeatureName = "AcidBugLevel1",
            Title = "Acid Bug Upgrade Level 1",
            Description = "Acid Bug upgrade to improve its health.",
            Icon = "AcidBug_Icon",
            Cost = 5000,
            LevelRequirement = 6
        };

        /// <summary>
        /// Only two Wizard levels are defined. This matches WizardScript, whose
        /// CanBeUpgradedToLevel3 returns false and which adds one lightning bounce for each level
        /// reached.
        /// </summary>
        public static UnlockableFeature WizardLevel1 = new UnlockableFeature()
        {
            FeatureName = "WizardLevel1",
            Title = "Wizard Upgrade Level 1",
            Description = "Wizard lightning spell will bounce to a second target.",
            Icon = "Wizard_Icon",
            Cost = 5000,
            LevelRequirement = 6,
        };

        public static UnlockableFeature WizardLevel2 = new UnlockableFeature()
        {
            FeatureName = "WizardLevel2",
            Title = "Wizard Upgrade Level 2",
            Description = "Wizard lightning spell will bounce to a third target.",
            Icon = "Wizard_Icon",
            Cost = 7500,
            LevelRequirement = 8,
        };

        /// <summary>
        /// Unit unlocks cost far more than their upgrades: Evil Eye 10000, Acid Bug 20000 and
        /// Dragon Bug 40000, all at level 2.
        /// </summary>
        public static UnlockableFeature EvilEye = new UnlockableFeature()
        {
            FeatureName = "EvilEye",
            Title = "Evil Eye",
            Description = "The Evil Eye is a suicidal flying creature that does damage over a small area when it attacks.",
            Icon = "EvilEye_Icon",
            Cost = 10000,
            LevelRequirement = 2
        };

        public static UnlockableFeature AcidBug = new UnlockableFeature()
        {
            FeatureName = "AcidBug",
            Title = "Acid Bug",
            Description = "The Acid Bug is an armored spider whose acid gas slowly corrodes the target.",
            Icon = "AcidBug_Icon",
            Cost = 20000,
            LevelRequirement = 2
        };

        public static UnlockableFeature DragonBug = new UnlockableFeature()
        {
            FeatureName = "DragonBug",
            Title = "Dragon Bug",
            Description = "The Dragon Bug is a fire breathing dragon hybrid that is devastating to ground troops.",
            Icon = "DragonBug_Icon",
            Cost = 40000,
            LevelRequirement = 2
        };

        /// <summary>
        /// WizardScript and WarriorScript return these two FeatureName values from
        /// UnlockableFeatureName. Both units cost 50000 at level 4.
        /// </summary>
        public static UnlockableFeature Wizard = new UnlockableFeature()
        {
            FeatureName = "Wizard",
            Title = "Wizard",
            Description = "Wizards focuses energy from the sky into deadly lightning arcs.",
            Icon = "Wizard_Icon",
            Cost = 50000,
            LevelRequirement = 4,
        };

        public static UnlockableFeature Warrior = new UnlockableFeature()
        {
            FeatureName = "Warrior",
            Title = "Warrior",
            Description = "A warrior is agile and fast and knows exactly how to hit a creature's weak spot.",
            Icon = "Warrior_Icon",
            Cost = 50000,
            LevelRequirement = 4,
        };

        /// <summary>
        /// At 60000, this is the most expensive entry in the catalog.
        /// </summary>
        public static UnlockableFeature Gunner = new UnlockableFeature()
        {
            FeatureName = "Gunner",
            Title = "Gunner",
            Description = "The gunner has an excellent sight but prefer to not be in the front line.",
            Icon = "Gunner_Icon",
            Cost = 60000,
            LevelRequirement = 6,
        };

        /// <summary>
        /// Lists all 30 entries defined above, each once, in non-decreasing LevelRequirement order
        /// from the level 1 upgrades to the level 11 Dragon Bug upgrade. An entry left out of this
        /// array would still work through its field but could not be found by Find. Moving this
        /// field above an entry it lists would capture null for that entry, because static
        /// initializers run top to bottom.
        /// </summary>
        public static UnlockableFeature[] UnlockableFeatures = new[]
        {
            GolemLevel1, NecromancerLevel1, VampireBatLevel1, Crystal,
            EvilEye, AcidBug, DragonBug, Nuke, RoundIsland, GolemLevel2,
            NecromancerLevel2, VampireBatLevel2, MassShield, Wizard, Warrior,
            ThreeLanes, EvilEyeLevel1, Gunner, DragonBugLevel1, AcidBugLevel1, WizardLevel1,
            GolemLevel3, NecromancerLevel3, VampireBatLevel3, BridgeCrossing,
            EvilEyeLevel2, DragonBugLevel2, WizardLevel2, EvilEyeLevel3, DragonBugLevel3
        };

        /// <summary>
        /// Returns the first array entry whose FeatureName equals the argument, or null when none
        /// does. A null argument also yields null, since no entry has a null name, so callers must
        /// handle a null result.
        /// </summary>
        public static UnlockableFeature Find(string featureName)
        {
            // For example, Find("WizardLevel2") yields the WizardLevel2 instance, while
            // Find("wizardlevel2") yields null because the comparison is case-sensitive.
            return UnlockableFeatures.FirstOrDefault((unlockableFeature) => unlockableFeature.FeatureName == featureName);
        }
    }
}
