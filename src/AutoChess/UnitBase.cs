/*
 * Drives one auto-chess unit on the board. A manager passes in candidate targets through
 * SelectTarget, and the unit then jumps next to the nearest one or attacks from where it stands.
 * Per-level stats come from the UnitDef table. A small state machine, advanced each frame,
 * controls idle flourishes and the attack timer. Moves and deaths raise static events so cell
 * occupancy and health displays stay in sync. Allied units are only hidden on death, so Ressurect
 * can later put them back on the cell saved by SaveInitialCell.
 */
using System;
using DG.Tweening;
using Game.Managers;
using AutoChess.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AutoChess
{
    public class UnitBase : MonoBehaviour
    {
        /// <summary>
        /// Jumping blocks new moves until the tween ends, and Dead blocks moves and damage.
        /// </summary>
        public enum State
        {
            Idle = 0,
            Aggro = 10,
            Jumping = 20,
            Attack = 30,
            MovingToTarget = 40,
            Dead = 50,
        }

        static private string specMoveTriggerName = "aggro";
        static private string attackTriggerName = "attack";
        static private string dieTriggerName = "die";
        static private string jumpTriggerName = "jump";
        static private string victoryTriggerName = "victory";

        private Field field;
        protected UnitDef def;
        private UnitParams parameters;
        private int level;
        private Cell occupedCell, initialCell;
        protected UnitBase target;

        private const float jumpForce = 0.15f;
        private const float maxDist = 10f;
        private const float deathTime = 1.5f;
        private const float deathShift = 0.3f;
        private const float specMoveMinTime = 3f;
        private const float specMoveMaxTime = 7f;
        private float specMoveCurrentTime;
        private float specMoveTime;
        protected const float minAttackCooldown = 0.2f;
        protected float attackTime;
        private bool isEnemy;

        [SerializeField] private AudioClip attackSound;
        [SerializeField] private AudioClip jumpSound;
        [SerializeField] private AudioClip deadSound;

        protected State currentState;

        /// <summary>
        /// The static events start with empty handlers, so they can be raised with no subscribers.
        /// </summary>
        static public event System.Action<Cell, UnitBase> OnGoToCell = (a, b) => { };
        static public event System.Action<Cell, UnitBase> OnGoOutFromCell = (a, b) => { };
        static public event System.Action<UnitBase, int, int> OnTakeDamage = (a, b, c) => { };
        static public event System.Action<UnitBase> OnDie = (a) => { };

        private Animator animator;

        /// <summary>
        /// Levels beyond the table reuse its last row: with 3 rows, level 5 reads index 2. Level 1
        /// is drawn at 0.85 scale and higher levels at full scale; a level of 0 or less leaves the
        /// scale unchanged.
        /// </summary>
        public void Init(UnitDef def, int level, Field field, bool isEnemy = false)
        {
            this.def = def;
            this.level = level;
            this.isEnemy = isEnemy;
            this.field = field;

            currentState = State.Idle;
            var levelParams = Mathf.Min(level, def.paramsPerLevel.Count - 1);
            parameters = new UnitParams(def.paramsPerLevel[levelParams]);

            if (level == 1)
            {
                transform.localScale = Vector3.one * 0.85f;
            }
            else if (level > 1)
            {
                transform.localScale = Vector3.one;
            }
        }

        public UnitDef GetDef()
        {
            return def;
        }

        /// <summary>
        /// Keeps a living target; otherwise picks the nearest candidate, the first one winning on
        /// ties.
        /// </summary>
        public virtual void SelectTarget(List<UnitBase> targets)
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

            // Cooldown plus jitter of ±0.2 s: a cooldown of 1 gives 0.8 to 1.2 s, while a cooldown
            // of 0.1 is raised to 0.2 and gives 0 to 0.4 s.
            attackTime = Mathf.Max(def.attackCooldown, minAttackCooldown) +
                         UnityEngine.Random.Range(-minAttackCooldown, minAttackCooldown);

            //SEEK NEAREST TARGET
            var nearestDistance = float.PositiveInfinity;
            var currentPosition = transform.position;
            foreach (var e in targets)
            {
                var distance = Vector3.Distance(e.transform.position, currentPosition);
                if (distance < nearestDistance)
                {
                    target = e;
                    nearestDistance = distance;
                }
            }

            var nearCells = field.GetEmptyNeightbors(target.GetCell());

            // With no free cell beside the target, the unit idles and drops the target so the next
            // call searches again.
            if (nearCells.Count == 0)
            {
                currentState = State.Idle;
                target = null;
                return;
            }

            // If the unit's own cell is among the returned cells it attacks at once; otherwise it
            // jumps to a random one and enters Attack on landing.
            if (nearCells.Contains(occupedCell))
            {
                currentState = State.Attack;
            }
            else
            {
                MoveTo(nearCells[UnityEngine.Random.Range(0, nearCells.Count)], State.Attack);
            }
        }

        public int GetLevel()
        {
            return level;
        }

        public bool IsEnemy()
        {
            return isEnemy;
        }

        public bool IsDead()
        {
            return currentState == State.Dead;
        }

        public void TakeDamage(int value)
        {
            if (IsDead())
            {
                return;
            }

            // Health can go below zero here; Die then sets it to 0.
            parameters.health -= value;
            // Max health reads the table with the level clamped as in Init.
            OnTakeDamage(this, parameters.health, def.paramsPerLevel[Mathf.Min(level, def.paramsPerLevel.Count - 1)].health);

            if (parameters.health <= 0)
            {
                Die();
            }
        }

        public void SaveInitialCell()
        {
            initialCell = occupedCell;
        }

        /// <summary>
        /// Restores full stats for the clamped level; without a saved initial cell it logs a
        /// warning and stays hidden.
        /// </summary>
        public void Ressurect()
        {
            currentState = State.Idle;
            var levelParams = Mathf.Min(level, def.paramsPerLevel.Count - 1);
            parameters = new UnitParams(def.paramsPerLevel[levelParams]);

            if (initialCell == null)
            {
                Debug.LogWarning("Can not find initial cell!");
                return;
            }

            PutToCell(initialCell);
            transform.rotation = Quaternion.identity;
            gameObject.SetActive(true);
        }

        private void Die()
        {
            SoundManager.PlaySoundAtPosition(deadSound, transform.position, SoundManager.SoundType.Sound);

            parameters.health = 0;
            currentState = State.Dead;
            animator.SetTrigger(dieTriggerName);

            // Frees the cell at once so others can move in during the 1.5 s sink of 0.3 units.
            if (occupedCell != null)
            {
                OnGoOutFromCell(occupedCell, this);
            }

            OnDie(this);

            transform.DOMove(transform.position + Vector3.down * deathShift, deathTime).OnComplete(() =>
            {
                // Enemies are destroyed, while allies are deactivated so Ressurect can reuse them.
                if (isEnemy)
                {
                    Destroy(gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            });
        }

        public Cell GetCell()
        {
            return occupedCell;
        }

        public void MoveTo(Cell cell, State newState = State.Idle)
        {
            if (currentState == State.Jumping || currentState == State.Dead)
            {
                return;
            }

            // Moving onto the current cell is ignored, so the state is not switched to Jumping.
            if (occupedCell != null && occupedCell == cell)
            {
                return;
            }

            currentState = State.Jumping;

            var targetPosition = cell.transform.position;

            var distance = Vector3.Distance(transform.position, targetPosition);

            // Duration is distance/10 clamped to 0..1 s and height is 0.15 times distance: a
            // 4-unit hop takes 0.4 s and rises 0.6.
            var norm = Mathf.Lerp(0, 1f, distance / maxDist);

            // Occupancy changes before the jump starts, so the destination is taken while the unit
            // is still in the air.
            if (occupedCell != null)
            {
                OnGoOutFromCell(occupedCell, this);
            }

            occupedCell = cell;
            OnGoToCell(cell, this);

            // The jump animation plays only on hops longer than 2 units.
            if (distance > 2f)
            {
                animator.SetTrigger(jumpTriggerName);
            }

            SoundManager.PlaySoundAtPosition(jumpSound, transform.position, SoundManager.SoundType.Sound);

            transform.DOJump(targetPosition, distance * jumpForce, 1,
                norm).OnComplete(() =>
            {
                currentState = newState;

                if (target != null)
                {
                    // Faces the target with the look point set at height 0.
                    transform.LookAt(
                        new Vector3(target.transform.position.x, 0,
                            target.transform.position.z)
                    );
                }
            });
        }

        /// <summary>
        /// Unlike MoveTo, this places the unit instantly, with no state check and no tween.
        /// </summary>
        public void PutToCell(Cell cell)
        {
            if (occupedCell != null)
            {
                OnGoOutFromCell(occupedCell, this);
            }

            occupedCell = cell;
            OnGoToCell(occupedCell, this);
            transform.position = cell.transform.position;

            if (isEnemy)
            {
                // Rotates 180 degrees from the current rotation each time it is called.
                transform.Rotate(Vector3.up, 180);
            }
        }

        public bool IsOnField()
        {
            if (occupedCell == null)
            {
                return false;
            }

            // Slot cells do not count as the field.
            return !occupedCell.IsSlot();
        }

        public void SetVictory()
        {
            animator.SetTrigger(victoryTriggerName);
        }

        void Awake()
        {
            animator = GetComponentInChildren<Animator>();
            // The first idle flourish waits a random 3 to 7 seconds.
            specMoveCurrentTime = UnityEngine.Random.Range(specMoveMinTime, specMoveMaxTime);
        }

        void Update()
        {
            ProcessSpecMove();
            ProcessAttack();
        }

        // Добавляем анимацию в режиме ожидания
        private void ProcessSpecMove()
        {
            // The timer runs only in Idle; after the trigger the state becomes Aggro, which stops
            // the timer until something sets Idle again.
            if (currentState != State.Idle)
            {
                return;
            }

            specMoveTime += Time.deltaTime;
            if (specMoveTime > specMoveCurrentTime)
            {
                animator.SetTrigger(specMoveTriggerName);
                specMoveCurrentTime = UnityEngine.Random.Range(specMoveMinTime, specMoveMaxTime);
                specMoveTime = 0;
                currentState = State.Aggro;
            }
        }

        private void ProcessAttack()
        {
            if (currentState != State.Attack)
            {
                return;
            }

            // The countdown stops while the target is missing or dead.
            if (target == null || target.IsDead())
            {
                return;
            }

            attackTime -= Time.deltaTime;
            if (attackTime <= 0)
            {
                Attack();
            }
        }

        protected virtual void Attack()
        {
            SoundManager.PlaySoundAtPosition(attackSound, transform.position, SoundManager.SoundType.Sound);
            transform.LookAt(target.transform);
            animator.SetTrigger(attackTriggerName);
            target.TakeDamage(parameters.damage);
            // Each hit rolls a new jittered cooldown, using the same formula as SelectTarget.
            attackTime = Mathf.Max(def.attackCooldown, minAttackCooldown) + UnityEngine.Random.Range(-minAttackCooldown, minAttackCooldown);
        }
    }
}
