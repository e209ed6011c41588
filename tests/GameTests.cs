/*
 * xUnit tests that rebuild the scene for every test and drive it through SpaceScene.Play. They
 * check thrust and turning, firing and hits on shields and hull, shield return and the enemy's
 * removal, shot lifetime, turret reach, the reload when the player's hull is gone, the HUD meters
 * and pausing. The expected numbers come from the stats that Build sets, counted in 1/60 s frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static SpaceScene;
using static UnityEngine.KeyCode;

// One class, as the engine's state is static. Each test builds the scene and plays it as the start does.
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts from a freshly loaded scene.
    /// </summary>
    public GameTests() => SpaceScene.Start();

    private static Player Player => SpaceScene.Player;
    /// <summary>
    /// Null once the enemy has been destroyed; it throws if there is ever more than one enemy.
    /// </summary>
    private static Enemy Enemy => Engine.Active<Enemy>().SingleOrDefault();

    // With the mouse at the screen's centre, looking at the enemy.
    private static void Play(int frames, params KeyCode[] keys) => SpaceScene.Play(frames, 400, 300, keys);

    [Fact]
    public void WAndSSetThrustWithinZeroToOneTheShipFliesAndTheMouseAndADTurnIt()
    {
        // 30 frames is half a second, so thrust should reach 0.5; after a further second of W it
        // should stop at 1.
        Play(30, W);
        Assert.Equal(0.5f, Player.Thrust, 3);
        Play(60, W);
        Assert.Equal(1f, Player.Thrust);
        Assert.True(Player.transform.position.z > 5);
        Play(90, S);
        Assert.Equal(0f, Player.Thrust);
        // x 700 is right of the centre at 400, so the ship should yaw to the right.
        SpaceScene.Play(30, 700, 300);
        Assert.True(Player.transform.forward.x > 0.1f);
        Play(30, A);
        Assert.True(Player.transform.right.y > 0.1f);
    }

    [Fact]
    public void HeldButtonFiresAtTheLookPointOncePerCooldownDownTheEnemyShieldThenHull()
    {
        Play(20, Mouse0);
        // The camera's ray through the centre runs 2 above the enemy's centre. It enters the
        // radius-3 sphere on its surface, exactly 3 from the centre.
        Assert.InRange((Player.LookPoint - Enemy.transform.position).magnitude, 2.9f, 3.1f);
        // With a 0.2 s cooldown, 20 frames (1/3 s) allow shots at 0 and 0.2 s, so two shots.
        Assert.Equal(2, Engine.Active<ProjectilePlayer>().Length);
        Play(20, Mouse0);
        Assert.Equal((50, true), (Enemy.HullPoints, Enemy.ShieldPoints < 30));
        Play(40, Mouse0);
        Assert.Equal((true, true), (Enemy.IsShieldDestroyed, Enemy.HullPoints < 50));
    }

    [Fact]
    public void EnemyShieldReturnsAfterItsCooldownAndWithNoHullItIsGoneASecondLater()
    {
        // One frame at a time, so the loop stops on the frame the shield breaks.
        do Play(1, Mouse0); while (!Enemy.IsShieldDestroyed);
        GameObject shield = Enemy.transform.GetChild(0).gameObject;
        // The enemy's shield cooldown is 3 s: 170 frames (about 2.83 s) is too soon, and 20 more
        // (about 3.17 s) brings it back.
        Play(170);
        Assert.False(shield.activeSelf);
        Play(20);
        Assert.Equal((true, 30f), (shield.activeSelf, Enemy.ShieldPoints));
        do Play(1, Mouse0); while (Enemy.HullPoints > 0);
        Play(50);
        Assert.Equal("ExplosionVFX", Enemy.transform.GetChild(0).gameObject.name);
        Assert.Equal(1, Enemy.transform.childCount);
        Play(15);
        Assert.Null(Enemy);
    }

    [Fact]
    public void ShotThatHitsNothingDiesAtTheEndOfItsLifetimeAndIsGoneASecondLater()
    {
        // Aiming at the top-left corner sends the shot away from the enemy. Its 2 s lifetime is
        // 120 frames, so by 126 frames it has expired.
        SpaceScene.Play(1, 0, 600, Mouse0);
        Projectile shot = Engine.Active<ProjectilePlayer>().Single();
        Play(125);
        Assert.Null(shot.GetComponent<MeshRenderer>());
        Play(60);
        Assert.Empty(Engine.Active<ProjectilePlayer>());
    }

    [Fact]
    public void TurretInReachDownsThePlayerShieldThenHullAndIsSilentOutOfReach()
    {
        // The player starts 60 from the turret, within its reach of 100.
        Play(150);
        Assert.Equal((50, true), (Player.HullPoints, Player.ShieldPoints < 30));
        Play(210);
        Assert.Equal((true, true), (Player.IsShieldDestroyed, Player.HullPoints < 50));
        // At z -200 the player is 260 away. 300 frames (5 s) outlast every shot's 3 s lifetime.
        Player.transform.position = new Vector3(0, 0, -200);
        Play(300);
        Assert.Empty(Engine.Active<ProjectileEnemy>());
    }

    [Fact]
    public void TurretFiresOnALaterNearerPlayerWhenTheFirstIsOutOfReach()
    {
        // The clone sits 40 from the enemy, in reach, while the first player is moved out of it.
        Player second = Object.Instantiate(Player.gameObject, new Vector3(0, 0, 20), Quaternion.identity).GetComponent<Player>();
        Player.transform.position = new Vector3(0, 0, -200);
        Play(150);
        Assert.True(second.ShieldPoints < 30);
    }

    [Fact]
    public void PlayerWithNoHullReloadsTheScene()
    {
        Player first = Player;
        // 1200 frames is 20 s of turret fire.
        Play(1200);
        Assert.Equal(0, first.HullPoints);
        Assert.NotSame(first, Player);
    }

    [Fact]
    public void HudMetersShowThrustHullAndShieldAndTheCrosshairFollowsTheMouse()
    {
        Play(30, W);
        Play(270);
        SpaceScene.Play(1, 250, 120);
        // A full fill is 200 wide; hull is out of 50 and shield out of 30, as Build sets them.
        Assert.Equal(200 * Player.Thrust, ThrustFill.rectTransform.sizeDelta.x, 3);
        Assert.Equal(200 * Player.HullPoints / 50, HullFill.rectTransform.sizeDelta.x, 3);
        Assert.Equal(200 * Player.ShieldPoints / 30, ShieldFill.rectTransform.sizeDelta.x, 3);
        Assert.Equal(new Vector2(250, 120), Crosshair.rectTransform.anchoredPosition);
    }

    [Fact]
    public void EscapePausesEverythingAndEscapeAgainResumes()
    {
        (float, bool, bool, bool) Shown() => (Time.timeScale, MainWindow.gameObject.activeSelf, PauseWindow.gameObject.activeSelf, Cursor.visible);
        Play(30, W, Mouse0);
        // Escape gets a frame of its own so that it registers as a fresh press.
        Play(1, Escape);
        Vector3 ship = Player.transform.position;
        Play(30, W, Mouse0);
        // With timeScale 0, deltaTime is 0, so neither the ship nor the shots move during the 30
        // paused frames.
        Assert.Equal((0, false, true, true), Shown());
        Assert.Equal((ship, 3), (Player.transform.position, Engine.Active<ProjectilePlayer>().Length));
        Play(1, Escape);
        Play(1);
        Assert.Equal((1, true, false, false), Shown());
    }
}
