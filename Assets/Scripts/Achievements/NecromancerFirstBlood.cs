/*
 * Unlocks on the first destroyed object whose unit component is a necromancer, using the
 * accountant's destruction event.
 */
namespace Assets.Scripts.Achievements
{
    class NecromancerFirstBlood : Achievement
    {
        public NecromancerFirstBlood() : base()
        {
            this.CounterGoal = 1; // once
            this.Title = "Necromancer First Blood";
            this.Description = "Kill an enemy necromancer";
            this.RewardXp = 100; // xp

            AchievementAccountant.Instance.ObjectDestroyed +=
                (DestroyableObjectScript destroyedObject, Units.UnitScript attacker) =>
                {
                    // Objects without a unit component, such as buildings, fail the type test and
                    // are not counted.
                    if (destroyedObject.GetComponent<Units.UnitScript>() is Units.NecromancerScript)
                    {
                        this.IncreaseCounter();
                    }
                };
        }
    }
}
