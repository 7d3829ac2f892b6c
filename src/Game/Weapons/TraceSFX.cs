using UnityEngine;

namespace Game.Weapons
{
    /// <summary>
    /// A shot's trace: shown from the fire point along the shot's direction for a short moment.
    /// </summary>
    public class TraceSFX : MonoBehaviour
    {
        [SerializeField]
        private GameObject line;
        [SerializeField]
        private float duration = 0.1f;

        private float timeLeft;

        public void Emit(Vector3 from, Vector3 direction)
        {
            transform.position = from;
            transform.LookAt(from + direction);
            line.SetActive(true);
            timeLeft = duration;
        }

        private void Update()
        {
            if (timeLeft <= 0)
            {
                return;
            }
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                line.SetActive(false);
            }
        }
    }
}
