// A weapon's damage bonus (set on prefabs): its damage factor against one kind of enemy unit.
namespace Assets.Scripts.CombatSystem
{
    using System;

    [Serializable]
    public class DamageBonus
    {
        /// <summary>
        /// The enemy unit kind: its object's name up to the first space ("GolemUnit").
        /// </summary>
        public string EnemyName;

        /// <summary>
        /// Defaults to 1, so a bonus with no factor set changes no damage.
        /// </summary>
        public float Factor = 1;
    }
}
