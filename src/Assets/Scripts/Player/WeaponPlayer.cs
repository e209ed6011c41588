/*
 * Aims the player's gun at Player.LookPoint each frame and fires while the left mouse button is
 * held and the cooldown has passed. It does nothing without a parent Player or while time is
 * stopped.
 */
using UnityEngine;
using UnityEngine.VFX;

public class WeaponPlayer : MonoBehaviour
{
    [Header("Stats")]
    [SerializeField] private float damage;
    [SerializeField] private float cooldown;
    [SerializeField] private float spread;
    [SerializeField] private float speed;
    [SerializeField] private float lifetime;

    [Header("Composition")]
    [SerializeField] private Projectile projectile;
    [SerializeField] private Transform pivot;
    [SerializeField] private Transform gun;
    [SerializeField] private Transform muzzle;
    [SerializeField] private LayerMask layerMask;

    private Player player;

    private VisualEffect muzzleFlashVFX;

    private float lastShotTime;

    private void Awake()
    {
        player = GetComponentInParent<Player>();
        muzzleFlashVFX = muzzle.GetComponent<VisualEffect>();
    }

    private void Update()
    {
        if (player == null) return;
        if (Time.timeScale == 0) return;
        // The look target is shifted by the negated muzzle offset before LookAt; the pivot then
        // follows only the gun's local yaw.
        Vector3 correction = (Vector3.zero - muzzle.localPosition);
        gun.LookAt(player.LookPoint + correction, transform.up);
        pivot.localEulerAngles = new Vector3(0, gun.localEulerAngles.y, 0);
        if (Input.GetKey(KeyCode.Mouse0) && lastShotTime < Time.time - cooldown)
        {
            lastShotTime = Time.time;
            Fire();
        }
    }

    private void Fire()
    {
        // The shot direction runs from the muzzle to the look point, not along the gun's forward
        // axis.
        Projectile.Launch(projectile, muzzle.position, player.LookPoint - muzzle.position, speed, spread, lifetime, layerMask, damage);
        muzzleFlashVFX.Play();
    }
}
