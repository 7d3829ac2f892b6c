/*
 * Moves a projectile in a straight line toward a fixed point set by Init, facing it each frame;
 * until Init is called, it stays still. Once within 0.1 of the point, it spawns an explosion
 * there, removes that explosion after one second, and destroys itself.
 */
using UnityEngine;

namespace AutoChess
{
public class HeavyProjectile : MonoBehaviour
{
    [SerializeField] private float speed = 10.0f;
    [SerializeField] GameObject explosionPrefab;
    bool isInited = false;
    Vector3 target;
    
    
    
    public void Init(Vector3 target)
    {
        isInited = true;
        this.target = target;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isInited)
        {
            return;
        }
        
        float dist = Vector3.Distance(target, transform.position);
        if (dist < 0.1f)
        {
            Explode();
            Destroy(gameObject);
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position , target, speed * Time.deltaTime);
        
        transform.LookAt(target);
        
    }

    private void Explode()
    {
        GameObject explosion = Instantiate(explosionPrefab);
        explosion.transform.position = transform.position;
        Destroy(explosion, 1.0f);
    }

}
}
