// Stand-in for the Unity engine, not Unity's code: the math the game's scripts call, with Unity's conventions
// (left-handed, degrees, Euler order Z then X then Y), handed on to System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    internal N.Vector3 n => new(x, y, z);
    public static Vector3 zero => default;
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public float magnitude => n.Length();
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

    public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => a.n + b.n;
    public static Vector3 operator -(Vector3 a, Vector3 b) => a.n - b.n;
    public static Vector3 operator *(Vector3 a, float d) => a.n * d;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N.Vector3.Lerp(a.n, b.n, Mathf.Clamp(t, 0, 1));
    /// <summary>
    /// Unity returns 0 when either vector is near zero; here a zero vector normalizes to zero, the
    /// dot product is 0, and the result is 90.
    /// </summary>
    public static float Angle(Vector3 from, Vector3 to) => MathF.Acos(Mathf.Clamp(N.Vector3.Dot(from.normalized.n, to.normalized.n), -1, 1)) / Quaternion.Deg;
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Quaternion
{
    internal const float Deg = MathF.PI / 180;
    internal N.Quaternion n;

    internal Quaternion(N.Quaternion n) => this.n = n;

    public static Quaternion identity => new(N.Quaternion.Identity);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.n * b.n);
    public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v.n, q.n);
    public static Quaternion Inverse(Quaternion q) => new(N.Quaternion.Inverse(q.n));
    public static Quaternion Euler(float x, float y, float z) => new(N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) => new(N.Quaternion.CreateFromRotationMatrix(N.Matrix4x4.CreateWorld(default, -forward.n, upwards.n)));

    public Vector3 eulerAngles => Angles(this * Vector3.forward, this * Vector3.right, this * Vector3.up);

    private static Vector3 Angles(Vector3 f, Vector3 r, Vector3 u) => new(Wrap(MathF.Asin(Mathf.Clamp(-f.y, -1, 1))), Wrap(MathF.Atan2(f.x, f.z)), Wrap(MathF.Atan2(r.y, u.y)));

    private static float Wrap(float radians) => (radians / Deg + 360) % 360;

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        float angle = 2 * MathF.Acos(Math.Min(MathF.Abs(N.Quaternion.Dot(from.n, to.n)), 1)) / Deg;
        return angle == 0 ? to : new(N.Quaternion.Slerp(from.n, to.n, Math.Min(1, maxDegreesDelta / angle)));
    }
}

public static class Mathf
{
    /// <summary>
    /// Math.Clamp throws when min exceeds max, unlike Unity's Mathf.Clamp, which does not.
    /// </summary>
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Abs(float f) => MathF.Abs(f);
}

/// <summary>
/// NextSingle stays below 1, so max itself is never returned, unlike Unity's float Range, which
/// includes it.
/// </summary>
public static class Random { public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min); }

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);

    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

public struct Rect { public float width; }

public struct LayerMask { public int value; }
