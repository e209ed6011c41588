/*
 * Tracks an enemy's hull and shield points and turns them into state changes each frame: a broken
 * shield is hidden and later refilled, and an empty hull triggers the explosion and removal.
 * Damage comes from outside through the clamped setters, and IsShieldDestroyed tells callers which
 * of the two to lower.
 */
using UnityEngine;
using UnityEngine.VFX;

[RequireComponent(typeof(Rigidbody))]
public class Enemy : MonoBehaviour
{
    [Header("Stats")]
    [SerializeField] private float maxHullPoints;
    [SerializeField] private float maxShieldPoints;
    [SerializeField] private float shieldCooldown;

    [Header("Composition")]
    [SerializeField] private GameObject shield;
    [SerializeField] private VisualEffect shieldVFX;
    [SerializeField] private VisualEffect explosionVFX;

    private bool isHullDestroyed;
    private bool isShieldDestroyed;
    private float shieldDestroyTime;
    private float _hullPoints;
    private float _shieldPoints;

    public float HullPoints
    {
        get => _hullPoints;
        // Clamps at zero, so damage beyond what is left is lost; a shield with 20 points hit for
        // 30 ends at 0 while the hull keeps its value.
        set => _hullPoints = value > 0 ? value : 0;
    }

    public float ShieldPoints
    {
        get => _shieldPoints;
        set => _shieldPoints = value > 0 ? value : 0;
    }

    public bool IsShieldDestroyed => isShieldDestroyed;

    private void Awake()
    {
        HullPoints = maxHullPoints;
        ShieldPoints = maxShieldPoints;
    }

    private void Update()
    {
        if (isHullDestroyed) return;
        
        // Death is checked before the shield, and isHullDestroyed stops OnDeath from running again
        // during the one-second wait before removal.
        if (HullPoints <= 0)
        {
            OnDeath();
            isHullDestroyed = true;
            return;
        }
        if (ShieldPoints <= 0 && !isShieldDestroyed)
        {
            isShieldDestroyed = true;
            shield.SetActive(false);
            shieldDestroyTime = Time.time;
            shieldVFX.Play();
        }
        // With a shieldCooldown of 5 and a break at time 10, the shield refills to maximum on the
        // first frame after time 15.
        if (IsShieldDestroyed && shieldDestroyTime < Time.time - shieldCooldown)
        {
            isShieldDestroyed = false;
            shield.SetActive(true);
            ShieldPoints = maxShieldPoints;
            shieldVFX.Play();
        }
    }

    private void OnDeath()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject != gameObject && transform.GetChild(i).gameObject != explosionVFX.gameObject)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
        explosionVFX.Play();
        Destroy(gameObject, 1);
    }
}
