/*
 * Drives the player's ship: hull and shield bookkeeping like the enemy's, plus mouse and keyboard
 * flight through the Rigidbody. Each frame Update first handles death and shield break or refill,
 * then, unless time is stopped, updates LookPoint from the mouse, then throttle and velocity, then
 * angular velocity. Weapons and the HUD read LookPoint, Thrust and the point values, and
 * projectiles lower the points through the clamped setters.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.VFX;

[RequireComponent(typeof(Rigidbody))]
public class Player : MonoBehaviour
{
    [Header("Stats")]
    [SerializeField] private float maxHullPoints;
    [SerializeField] private float maxShieldPoints;
    [SerializeField] private float shieldCooldown;

    [Header("Movement")]
    [SerializeField] private float maxVelocity;
    [SerializeField] private float velocityLerpK;

    [Header("Orientation")]
    [SerializeField] private float maxAngularVelocity;
    [SerializeField] private float angularVelocityLerpK;

    [Header("Composition")]
    [SerializeField] private GameObject shield;
    [SerializeField] private VisualEffect shieldVFX;
    [SerializeField] private LayerMask lookLayerMask;

    private Rigidbody rb;
    private Camera cam;
    private float thrust;
    private bool isHullDestroyed;
    private bool isShieldDestroyed;
    private float shieldDestroyTime;
    private float _hullPoints;
    private float _shieldPoints;

    public float HullPoints
    {
        get => _hullPoints;
        set => _hullPoints = value > 0 ? value : 0;
    }

    public float MaxHullPoints => maxHullPoints;

    public float ShieldPoints
    {
        get => _shieldPoints;
        set => _shieldPoints = value > 0 ? value : 0;
    }

    public float MaxShieldPoints => maxShieldPoints;

    public bool IsShieldDestroyed => isShieldDestroyed;

    public float Thrust => thrust;

    public Vector3 LookPoint { get; private set; }

    private void Awake()
    {
        HullPoints = maxHullPoints;
        ShieldPoints = maxShieldPoints;
        rb = GetComponent<Rigidbody>();
        cam = GetComponentInChildren<Camera>();
    }

    private void Update()
    {
        if (isHullDestroyed) return;
        
        // Losing the hull reloads the active scene; the flag keeps that call from repeating on
        // frames before the load takes effect.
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
        if (IsShieldDestroyed && shieldDestroyTime < Time.time - shieldCooldown)
        {
            isShieldDestroyed = false;
            shield.SetActive(true);
            ShieldPoints = maxShieldPoints;
            shieldVFX.Play();
        }
        // While paused (time scale 0, set by UIManager) all flight input is skipped, though the
        // shield logic above still runs.
        if (Time.timeScale == 0) return;
        ControlLookPoint();
        ControlPosition();
        ControlRotation();
    }

    private void ControlLookPoint()
    {
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out RaycastHit hitInfo, 1000, lookLayerMask.value))
        {
            LookPoint = hitInfo.point;
            return;
        }
        // Without a hit within 1000 units, the look point falls back to the point 1000 units along
        // the mouse ray.
        LookPoint = ray.GetPoint(1000);
    }

    private void ControlPosition()
    {
        int thrustDelta = Convert.ToInt32(Input.GetKey(KeyCode.W)) - Convert.ToInt32(Input.GetKey(KeyCode.S));
        // Throttle moves at one unit per second and is clamped to 0..1, so holding W takes one
        // second from stopped to full; velocity then eases toward forward times thrust times
        // maxVelocity.
        thrust += thrustDelta * 1f * Time.deltaTime;
        thrust = Mathf.Clamp(thrust, 0, 1);
        rb.velocity = Vector3.Lerp(rb.velocity, transform.forward * (thrust * maxVelocity), velocityLerpK * Time.deltaTime);
    }

    private void ControlRotation()
    {
        // Mouse offset from screen centre, scaled so a third of the screen equals 1; at height 900
        // and mouse y 600, pitchDelta is 150 / 297, about 0.51.
        float pitchDelta = (Input.mousePosition.y - (Screen.height / 2f)) / (Screen.height * .33f);
        float yawDelta = (Input.mousePosition.x - (Screen.width / 2f)) / (Screen.width * .33f);
        // A and D roll about the forward axis; each mouse axis is shaped by sqrt(|d|) times d
        // (0.51 becomes about 0.36) and clamped to ±1, with the pitch sign flipped.
        Vector3 angularVelocity = transform.forward * (Convert.ToInt32(Input.GetKey(KeyCode.A)) - Convert.ToInt32(Input.GetKey(KeyCode.D))) +
                                  transform.right * -Mathf.Clamp(Mathf.Sqrt(Mathf.Abs(pitchDelta)) * pitchDelta, -1, 1) +
                                  transform.up * Mathf.Clamp(Mathf.Sqrt(Mathf.Abs(yawDelta)) * yawDelta, -1, 1);
        rb.angularVelocity = Vector3.Lerp(rb.angularVelocity, angularVelocity * maxAngularVelocity, angularVelocityLerpK * Time.deltaTime);
    }

    private void OnDeath()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
