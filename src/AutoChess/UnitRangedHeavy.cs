using UnityEngine;

namespace AutoChess
{
    // Тяжелый дальнобойный юнит
    public class UnitRangedHeavy : UnitRanged
    {
        [SerializeField] private HeavyProjectile projectile; // Снаряд

        protected override void Attack()
        {
            base.Attack();
            // Показываем снаряд и настраиваем его направление
            HeavyProjectile p = Instantiate(projectile);
            p.transform.position = firePoint.position;
            p.Init(target.transform.position);
        }
    }
}
