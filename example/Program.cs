/*
 * Reads lines from standard input, each a frame count, a mouse position and held key names; it
 * rejects malformed lines and plays each valid one for that many 1/60 s frames, then prints one
 * status line. SpaceScene registers Build as scene 0 and loads it. Build makes the player ship
 * with its camera, weapon and HUD, and an enemy ship with its weapon, filling non-public fields by
 * name through Set. Play writes the shared static Input state before running frames, and Status
 * reads the static Player and HUD images that Build stores, so Start must come first. A scene
 * reload runs Build again and replaces those statics.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VFX;

// The start: it builds the scene, feeds typed input in, runs frames and prints what the player sees.
SpaceScene.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Words are split on runs of spaces, so "60  400 300" with two spaces reads the same as with
    // one.
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Any word after the third that is not exactly a KeyCode name, case included, rejects the
    // whole line: "30 400 300 W" passes and "30 400 300 w" does not. This check is what keeps
    // Enum.Parse below from throwing.
    if (w.Length < 3 || !int.TryParse(w[0], out int frames) || !float.TryParse(w[1], out float x) || !float.TryParse(w[2], out float y)
        || w.Skip(3).Except(Enum.GetNames<KeyCode>()).Any())
    {
        Console.WriteLine($"can't read \"{line}\": expected FRAMES MOUSEX MOUSEY [KEY ...]");
        continue;
    }
    SpaceScene.Play(frames, x, y, w.Skip(3).Select(Enum.Parse<KeyCode>).ToArray());
    Console.WriteLine(SpaceScene.Status());
}

// Scene 0, built in code as the Unity scene holds it, the serialized fields set as the Inspector would.
public static class SpaceScene
{
    public const int PlayerLayer = 8, EnemyLayer = 9;
    public static Player Player;
    public static Image MainWindow, PauseWindow, ThrustFill, HullFill, ShieldFill, Crosshair;

    public static void Start()
    {
        // Clearing first keeps Build the only scene at index 0 when Start runs again, as each test
        // does.
        Engine.Scenes.Clear();
        Engine.Scenes.Add(Build);
        Engine.Load(0);
    }

    public static void Build()
    {
        GameObject prototypes = Node("Prototypes", null);
        // The prototypes and everything under them are inactive in the hierarchy, so Engine.Active
        // skips them and their scripts are never awoken or updated. A clone made by Instantiate
        // has no parent and keeps the child's own active flag, so the clone runs.
        prototypes.SetActive(false);

        GameObject ship = Ship("Player", PlayerLayer, Vector3.zero);
        Node("Camera", ship, new Vector3(0, 2, -8)).AddComponent<Camera>();
        Weapon<WeaponPlayer>(ship, new Vector3(0, 1, 2), Shot<ProjectilePlayer>(prototypes), EnemyLayer, "damage", 10f, "cooldown", 0.2f, "spread", 0.5f, "speed", 150f, "lifetime", 2f);
        Player = Set(ship.AddComponent<Player>(), "maxHullPoints", 50f, "maxShieldPoints", 30f, "shieldCooldown", 4f, "maxVelocity", 20f, "velocityLerpK", 2f,
            "maxAngularVelocity", 1f, "angularVelocityLerpK", 4f, "shield", Node("Shield", ship), "shieldVFX", Effect("ShieldVFX", ship), "lookLayerMask", Mask(EnemyLayer));
        GameObject hud = Node("HUD", ship);
        MainWindow = Panel("MainWindow", hud);
        PauseWindow = Panel("PauseWindow", hud);
        GameObject main = MainWindow.gameObject;
        // The assignments inside the arguments also store the HUD images in the static fields that
        // Status and the tests read.
        Set(hud.AddComponent<UIManager>(), "mainWindow", MainWindow, "pauseWindow", PauseWindow, "crosshair", Crosshair = Panel("Crosshair", main),
            "thrustMeterBackground", Panel("ThrustMeter", main), "thrustMeterFill", ThrustFill = Panel("ThrustFill", main),
            "hullMeterBackground", Panel("HullMeter", main), "hullMeterFill", HullFill = Panel("HullFill", main),
            "shieldMeterBackground", Panel("ShieldMeter", main), "shieldMeterFill", ShieldFill = Panel("ShieldFill", main));

        // Sixty units ahead on z, turned 180° about y so that its forward points back at the
        // player's start.
        GameObject enemy = Ship("Enemy", EnemyLayer, new Vector3(0, 0, 60));
        enemy.transform.rotation = Quaternion.Euler(0, 180, 0);
        Set(enemy.AddComponent<Enemy>(), "maxHullPoints", 50f, "maxShieldPoints", 30f, "shieldCooldown", 3f,
            "shield", Node("Shield", enemy), "shieldVFX", Effect("ShieldVFX", enemy), "explosionVFX", Effect("ExplosionVFX", enemy));
        Weapon<WeaponEnemy>(enemy, new Vector3(0, 3, 0), Shot<ProjectileEnemy>(prototypes), PlayerLayer, "damage", 10f, "cooldown", 1f, "spread", 1f, "speed", 60f, "lifetime", 3f,
            "distance", 100f, "angularSpeed", 90f, "maxAngleX", 30f);
    }

    // Holds the keys, the mouse there, for frames of 1/60 s.
    public static void Play(int frames, float mouseX, float mouseY, params KeyCode[] keys)
    {
        // Keys are replaced, not added to, and stay held for every frame of this call. GetKeyDown
        // sees a key only on a frame whose previous frame lacked it, so two calls of Play(1,
        // Escape) in a row give one press, not two.
        Input.mousePosition = new Vector3(mouseX, mouseY, 0);
        Input.held.Clear();
        Input.held.UnionWith(keys);
        // Zero or negative frames run nothing.
        for (int i = 0; i < frames; i++) Engine.Frame(1 / 60f);
    }

    public static string Status()
    {
        Enemy e = Engine.Active<Enemy>().FirstOrDefault();
        Vector3 p = Player.transform.position;
        Vector2 c = Crosshair.rectTransform.anchoredPosition;
        // Projectiles under the inactive prototypes are not counted. A projectile whose
        // MeshRenderer has been removed still exists but is left out of shots.
        return $"t={Time.time:0.00} ship=({p.x:0.0} {p.y:0.0} {p.z:0.0}) thrust={Player.Thrust:0.00} hull={Player.HullPoints} shield={Player.ShieldPoints} "
            + (e == null ? "enemy gone" : $"enemy hull={e.HullPoints} shield={e.ShieldPoints}") + $" shots={Engine.Active<Projectile>().Count(s => s.GetComponent<MeshRenderer>() != null)}"
            + $" meters: thrust={Width(ThrustFill)} hull={Width(HullFill)} shield={Width(ShieldFill)} crosshair=({c.x} {c.y}) {(Time.timeScale == 0 ? "paused" : "running")} cursor {(Cursor.visible ? "shown" : "hidden")}";
    }

    /// <summary>
    /// Rounded to whole units, so a width of 133.33 prints as 133.
    /// </summary>
    private static float Width(Image fill) => MathF.Round(fill.rectTransform.sizeDelta.x);

    private static GameObject Node(string name, GameObject parent, Vector3 localPosition = default)
    {
        var node = new GameObject(name);
        // worldPositionStays false keeps the local position set next relative to the parent; a
        // null parent makes a root.
        node.transform.SetParent(parent?.transform, false);
        node.transform.localPosition = localPosition;
        return node;
    }

    private static VisualEffect Effect(string name, GameObject parent) => Node(name, parent).AddComponent<VisualEffect>();

    /// <summary>
    /// Layer 9 gives value 512; Physics.Raycast tests each collider's layer bit against it.
    /// </summary>
    private static LayerMask Mask(int layer) => new() { value = 1 << layer };

    private static Image Panel(string name, GameObject parent)
    {
        GameObject node = Node(name, parent);
        // 200 by 20 is the full size that the tests measure the meter fills against.
        node.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
        return node.AddComponent<Image>();
    }

    private static GameObject Ship(string name, int layer, Vector3 position)
    {
        GameObject ship = Node(name, null, position);
        ship.layer = layer;
        // Radius 3 is the sphere Physics.Raycast tests, so a hit lands three units from the ship's
        // centre.
        ship.AddComponent<SphereCollider>().radius = 3;
        ship.AddComponent<Rigidbody>();
        return ship;
    }

    // The pivot turns in yaw beside the gun, which carries the muzzle.
    private static void Weapon<T>(GameObject ship, Vector3 localPosition, Projectile shot, int targetLayer, params object[] stats) where T : MonoBehaviour
    {
        GameObject weapon = Node(typeof(T).Name, ship, localPosition);
        GameObject gun = Node("Gun", weapon);
        GameObject muzzle = Node("Muzzle", gun, new Vector3(0, 0, 1));
        muzzle.AddComponent<VisualEffect>();
        // Stats are set first, then the references; the muzzle sits one unit ahead of the gun.
        Set(Set(weapon.AddComponent<T>(), stats), "projectile", shot, "pivot", Node("Pivot", weapon).transform, "gun", gun.transform,
            "muzzle", muzzle.transform, "layerMask", Mask(targetLayer));
    }

    // A projectile prototype: only its clones fly.
    private static Projectile Shot<T>(GameObject prototypes) where T : Projectile
    {
        GameObject shot = Node(typeof(T).Name, prototypes);
        return Set(shot.AddComponent<T>(), "meshRenderer", shot.AddComponent<MeshRenderer>(), "trailRenderer", shot.AddComponent<TrailRenderer>(),
            "trailVFX", Effect("TrailVFX", shot), "hitVFX", Effect("HitVFX", shot));
    }

    // Sets serialized fields by name, as the Inspector does.
    private static T Set<T>(T target, params object[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
        {
            // GetField with NonPublic on a derived type does not return private fields declared in
            // a base class, so the loop climbs BaseType until a class declares the name. Only
            // non-public instance fields are found. A name that nothing declares walks past object
            // to a null type and throws.
            Type type = target.GetType();
            FieldInfo field;
            while ((field = type.GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic)) == null) type = type.BaseType;
            // The step of two pairs each name with the value after it, so an odd-length list
            // throws at its last name.
            field.SetValue(target, fieldsAndValues[i + 1]);
        }
        return target;
    }
}
