// The damage rule: an attack's power times its damage bonuses against the enemy's kind.
namespace Assets.Scripts.CombatSystem
{
    public static class CombatSystem
    {
        /// <summary>
        /// The damage an attack deals to the enemy.
        /// </summary>
        public static int CalculateDamage(DestroyableObjectScript enemy, int attackPower, DamageBonus[] damageBonuses)
        {
            // Without an enemy or bonuses, the attack power is dealt unchanged.
            if (enemy == null || damageBonuses == null)
            {
                return attackPower;
            }

            string enemyName = enemy.name.Split(' ')[0];
            float damage = attackPower;

            foreach (DamageBonus damageBonus in damageBonuses)
            {
                if (damageBonus.EnemyName == enemyName)
                {
                    // Every matching bonus multiplies: power 30 with factors 1.5 and 2 deals 90.
                    damage *= damageBonus.Factor;
                }
            }

            // Math.Round rounds halves to even, so 12.5 becomes 12.
            return (int)System.Math.Round(damage);
        }
    }
}
