/*
 * Draws a screen-space health bar that follows one unit. Init binds the unit, fills the bar and
 * colors it red for enemies and green otherwise. UnitBase raises static damage and death events
 * for every unit, so the handlers ignore events about other units. The bar updates its fill on
 * damage, destroys itself on death and unsubscribes when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AutoChess.UI
{
    public class UnitHealthDisplay : MonoBehaviour
    {
        private UnitBase unit;

        private Camera mainCam;

        [SerializeField]
        private Slider progress;
        [SerializeField]
        private Image fillImage;
        private float offset = 2.5f;

        public void Init(UnitBase unit)
        {
            this.unit = unit;
            progress.maxValue = 1;
            progress.value = 1;
            fillImage.color = unit.IsEnemy() ? Color.red : Color.green;
        }

        private void Awake()
        {
            // The subscription is static, so the matching removal in OnDestroy keeps destroyed
            // bars from being called.
            UnitBase.OnTakeDamage += OnUnitTakeDamage;
            UnitBase.OnDie += OnUnitDie;
            mainCam = Camera.main;
        }

        private void OnDestroy()
        {
            UnitBase.OnTakeDamage -= OnUnitTakeDamage;
            UnitBase.OnDie -= OnUnitDie;
        }

        private void Update()
        {
            if(unit == null)
            {
                return;
            }
            // Each frame, the point 2.5 units above the unit is projected to screen coordinates.
            transform.position = mainCam.WorldToScreenPoint(unit.transform.position + offset * Vector3.up);
        }

        private void OnUnitDie(UnitBase unit)
        {
            if(this.unit != unit)
            {
                return;
            }
            Destroy(gameObject);
        }

        private void OnUnitTakeDamage(UnitBase unit, int current, int max)
        {
            if (this.unit != unit)
            {
                return;
            }
            // The float cast keeps the fraction; for example, 40 of 80 gives a bar at 0.5.
            progress.value = (float)current / max;
        }
    }
}
