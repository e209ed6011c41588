/*
 * Routes a projectile hit to the Enemy above the struck rigidbody: hull while its shield is down,
 * shield otherwise; a missing rigidbody or Enemy is ignored.
 */
using UnityEngine;

public class ProjectilePlayer : Projectile
{
    protected override void OnCollision(RaycastHit hit, float damage)
    {
        try
        {
            Enemy enemy = hit.rigidbody.gameObject.GetComponentInParent<Enemy>();
            if (enemy.IsShieldDestroyed) enemy.HullPoints -= damage;
            else enemy.ShieldPoints -= damage;
        }
        catch (System.NullReferenceException) { }
    }
}
