/*
 * A unit that shoots from its cell. It picks a random living candidate instead of the nearest and
 * never moves toward it. Its first shot comes after the plain cooldown, with no jitter.
 */
using Game.Weapons;
using UnityEngine;

namespace AutoChess
{
    // Дальнобойный юнит
    public class UnitRanged : UnitBase
    {
        [SerializeField]
        private TraceSFX trace;
        [SerializeField]
        protected Transform firePoint;

        protected override void Attack()
        {
            base.Attack();
            Vector3 targetPos = target.transform.position;
            // The shot direction is flattened to the fire point's height, so the trace stays
            // level.
            Vector3 fireDirection = new Vector3(targetPos.x, firePoint.position.y, target.transform.position.z) - firePoint.position;
            if (trace != null)
            {
                trace.Emit(firePoint.position, fireDirection);
            }
        }

        public override void SelectTarget(System.Collections.Generic.List<UnitBase> targets)
        {
            if (target != null && !target.IsDead())
            {
                return;
            }

            if (targets.Count == 0)
            {
                currentState = State.Idle;
                return;
            }

            // No jitter on the first shot, unlike the base class.
            attackTime = Mathf.Max(def.attackCooldown, minAttackCooldown);
            target = targets[Random.Range(0, targets.Count)];
            currentState = State.Attack;
        }
    }
}
