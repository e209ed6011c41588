/*
 * Base for shots that fly in a straight line, detect hits by raycasting ahead each frame and pass
 * the hit to a subclass's OnCollision. Launch clones a prefab and sets its speed, spread,
 * lifetime, mask and damage; after a hit or timeout the visuals are removed, the hit effect plays
 * and the object is destroyed a second later.
 */
using UnityEngine;
using UnityEngine.VFX;

public abstract class Projectile : MonoBehaviour
{
    [Header("Composition")]
    [SerializeField] private MeshRenderer meshRenderer;
    [SerializeField] private TrailRenderer trailRenderer;
    [SerializeField] private VisualEffect trailVFX;
    [SerializeField] private VisualEffect hitVFX;

    private Vector3 velocity;
    private float lifetime;
    private LayerMask layerMask;
    private float damage;
    private bool isDead;
    private float awakeTime;

    private void Awake()
    {
        awakeTime = Time.time;
    }

    private void LateUpdate()
    {
        if (isDead) return;
        if (awakeTime < Time.time - lifetime)
        {
            OnDeath();
            return;
        }
        // The ray covers only this frame's travel, so a fast shot does not skip past a collider
        // lying between two frame positions.
        if (Physics.Raycast(transform.position, velocity, out RaycastHit hit, (velocity * Time.deltaTime).magnitude, layerMask.value))
        {
            transform.position = hit.point;
            OnCollision(hit, damage);
            OnDeath();
            return;
        }
        transform.position += velocity * Time.deltaTime;
    }

    private void OnDeath()
    {
        Destroy(meshRenderer);
        Destroy(trailRenderer);
        Destroy(trailVFX);
        Destroy(gameObject, 1);
        hitVFX.Play();
        // Stops LateUpdate from moving or hitting again during the one-second delay.
        isDead = true;
    }

    public static void Launch(Projectile prototype, Vector3 position, Vector3 direction, float speed, float spread, float lifetime, LayerMask layerMask, float damage)
    {
        Projectile projectile = Instantiate(prototype.gameObject, position, Quaternion.LookRotation(direction)).GetComponent<Projectile>();
        // Spread adds a random direction in the pitch/yaw plane, scaled by a random angle within
        // ±spread degrees, to the Euler angles.
        projectile.transform.localEulerAngles += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0).normalized * UnityEngine.Random.Range(-spread, spread);
        projectile.velocity = projectile.transform.forward * speed;
        projectile.lifetime = lifetime;
        projectile.layerMask = layerMask;
        projectile.damage = damage;
    }

    protected abstract void OnCollision(RaycastHit hit, float damage);
}
