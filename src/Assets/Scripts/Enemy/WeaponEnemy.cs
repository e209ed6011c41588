/*
 * Turns an enemy gun toward the nearest Player and fires when that player is in range, roughly
 * lined up and the cooldown has passed. Players are gathered once in Awake, inactive ones
 * included; each frame the gun turns at a limited rate while the pivot follows its yaw.
 */
using UnityEngine;
using UnityEngine.VFX;

public class WeaponEnemy : MonoBehaviour
{
    [Header("Stats")]
    [SerializeField] private float damage;
    [SerializeField] private float cooldown;
    [SerializeField] private float spread;
    [SerializeField] private float speed;
    [SerializeField] private float lifetime;
    [SerializeField] private float distance;
    [SerializeField] private float angularSpeed;
    [SerializeField] private float maxAngleX;

    [Header("Composition")]
    [SerializeField] private Projectile projectile;
    [SerializeField] private Transform pivot;
    [SerializeField] private Transform gun;
    [SerializeField] private Transform muzzle;
    [SerializeField] private LayerMask layerMask;

    private Player[] players;

    private VisualEffect muzzleFlashVFX;

    private float lastShotTime;

    private void Awake()
    {
        players = FindObjectsByType<Player>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        muzzleFlashVFX = muzzle.GetComponent<VisualEffect>();
    }

    private void Update()
    {
        if (Time.timeScale == 0) return;
        Player target = players[0];
        float minDistance = (target.transform.position - transform.position).magnitude;
        // minDistance is recomputed for whichever player is the current target, so after the loop
        // it holds that target's distance.
        for (int i = 1; i < players.Length; i++)
        {
            float currDistance = (players[i].transform.position - transform.position).magnitude;
            if (currDistance < minDistance) target = players[i];
            minDistance = (target.transform.position - transform.position).magnitude;
        }
        if (minDistance > distance) return;
        Vector3 correction = (gun.localPosition - muzzle.localPosition);
        // RotateTowards limits the turn to angularSpeed degrees per second, so the gun tracks
        // gradually; roll is then zeroed and the pivot copies only the yaw.
        gun.rotation = Quaternion.RotateTowards(gun.rotation, Quaternion.LookRotation(correction + target.transform.position - gun.position, transform.up), angularSpeed * Time.deltaTime);
        gun.localRotation = Quaternion.Euler(gun.localRotation.eulerAngles.x, gun.localRotation.eulerAngles.y, 0);
        pivot.localRotation = Quaternion.Euler(0, gun.localRotation.eulerAngles.y, 0);
        // Local pitch reads as 0 to 360, so only values between maxAngleX and 50 are pulled back
        // to maxAngleX; others pass unchanged.
        if (gun.localRotation.eulerAngles.x > maxAngleX && gun.localRotation.eulerAngles.x < 50) gun.localRotation = Quaternion.Euler(maxAngleX, gun.localRotation.eulerAngles.y, gun.localRotation.eulerAngles.z);
        // Fires only once cooldown seconds have passed since the last shot and the muzzle points
        // within 10 degrees of the target.
        if (lastShotTime < Time.time - cooldown && Vector3.Angle(muzzle.forward, target.transform.position - muzzle.position) < 10)
        {
            lastShotTime = Time.time;
            Fire();
        }
    }

    private void Fire()
    {
        Projectile.Launch(projectile, muzzle.position, muzzle.forward, speed, spread, lifetime, layerMask, damage);
        muzzleFlashVFX.Play();
    }
}
