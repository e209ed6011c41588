/*
 * Routes a projectile hit to the Player above the struck rigidbody: hull while its shield is down,
 * shield otherwise; a missing rigidbody or Player is ignored.
 */
using UnityEngine;

public class ProjectileEnemy : Projectile
{
    protected override void OnCollision(RaycastHit hit, float damage)
    {
        try
        {
            Player player = hit.rigidbody.gameObject.GetComponentInParent<Player>();
            if (player.IsShieldDestroyed) player.HullPoints -= damage;
            else player.ShieldPoints -= damage;
        }
        catch (System.NullReferenceException) { }
    }
}
