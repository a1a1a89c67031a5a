// Stands in for the Unity engine (UnityEngine math: Vector2/3, Quaternion, Color, Rect, Bounds, Mathf, Random): written from the game's calls.
using System;

namespace UnityEngine
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);

        public float magnitude => MathF.Sqrt(x * x + y * y);
        public float SqrMagnitude() => x * x + y * y;

        // Vectors shorter than 1e-5 normalize to zero rather than blowing up.
        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? new Vector2(x / m, y / m) : zero;
            }
        }

        private static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);

        // Unsigned angle in degrees, 0 to 180; 0 when either vector is (nearly) zero.
        public static float Angle(Vector2 from, Vector2 to)
        {
            float denominator = MathF.Sqrt(from.SqrMagnitude() * to.SqrMagnitude());
            if (denominator < 1e-15f)
                return 0f;
            return MathF.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
        }

        // Positive when "to" lies counterclockwise of "from" (x right, y up).
        public static float SignedAngle(Vector2 from, Vector2 to)
        {
            float cross = from.x * to.y - from.y * to.x;
            return Angle(from, to) * (cross < 0f ? -1f : 1f);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        // == tolerates float noise (squared distance under 1e-10); Equals is exact.
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).SqrMagnitude() < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public bool Equals(Vector2 other) => x.Equals(other.x) && y.Equals(other.y);
        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
            z = 0f;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public float magnitude => MathF.Sqrt(sqrMagnitude);
        private float sqrMagnitude => x * x + y * y + z * z;

        // Vectors shorter than 1e-5 normalize to zero rather than blowing up.
        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this * (1f / m) : zero;
            }
        }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        // Component-wise.
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));

        // Unsigned angle in degrees, 0 to 180; 0 when either vector is (nearly) zero.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float denominator = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < 1e-15f)
                return 0f;
            return MathF.Acos(Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f)) * Mathf.Rad2Deg;
        }

        // The unsigned angle, negative when from x to points against axis (left-handed: a
        // positive angle about +Y turns +Z toward +X).
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            float side = Dot(axis, Cross(from, to));
            return Angle(from, to) * (side < 0f ? -1f : 1f);
        }

        // Turns current toward target's direction by at most maxRadiansDelta (along the great
        // circle) and moves its length toward target's by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float currentLength = current.magnitude;
            float targetLength = target.magnitude;
            if (currentLength < 1e-5f || targetLength < 1e-5f)
            {
                // No direction to turn from or to: move straight toward the target instead.
                Vector3 delta = target - current;
                float distance = delta.magnitude;
                return distance <= maxMagnitudeDelta || distance == 0f ? target : current + delta * (maxMagnitudeDelta / distance);
            }

            Vector3 from = current * (1f / currentLength);
            Vector3 to = target * (1f / targetLength);
            float angle = MathF.Acos(Mathf.Clamp(Dot(from, to), -1f, 1f));
            float length = Mathf.MoveTowards(currentLength, targetLength, maxMagnitudeDelta);
            if (angle < 1e-6f)
                return to * length;

            float turn = Math.Min(maxRadiansDelta, angle);
            Vector3 axis = Cross(from, to);
            if (axis.sqrMagnitude < 1e-12f)
            {
                // Opposite directions: any axis perpendicular to "from" gives a shortest arc.
                axis = Cross(from, Math.Abs(from.x) < 0.9f ? right : up);
            }
            axis = axis.normalized;
            // Rodrigues' rotation of "from" about the axis (no axis-parallel part, since axis is
            // perpendicular to from).
            Vector3 direction = from * MathF.Cos(turn) + Cross(axis, from) * MathF.Sin(turn);
            return direction * length;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        // == tolerates float noise (squared distance under 1e-10); Equals is exact.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    // A rotation as a unit quaternion; rotations are left-handed with +Y up and +Z forward.
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        private Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Degrees about Z, then X, then Y (each about the fixed world axes).
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion qx = AxisRotation(Vector3.right, x);
            Quaternion qy = AxisRotation(Vector3.up, y);
            Quaternion qz = AxisRotation(Vector3.forward, z);
            return qy * qx * qz;
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // angle degrees about axis (any length; a zero axis gives identity).
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 unit = axis.normalized;
            if (unit == Vector3.zero)
                return identity;
            return AxisRotation(unit, angle);
        }

        // The opposite rotation (conjugate of the unit quaternion).
        public static Quaternion Inverse(Quaternion rotation)
        {
            Quaternion q = Normalized(rotation);
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        // The angles Euler would take to rebuild this rotation, each in 0 to 360. With X at
        // +-90 (gimbal lock) Z is reported as 0 and Y carries the whole turn.
        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalized(this);
                // Matrix entries of R = Ry * Rx * Rz (row, column).
                float m12 = 2f * (q.y * q.z - q.w * q.x);
                float m02 = 2f * (q.x * q.z + q.w * q.y);
                float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
                float m10 = 2f * (q.x * q.y + q.w * q.z);
                float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
                // Row 1 opens with cos X * (sin Z, cos Z), so its length is cos X.
                float cosX = MathF.Sqrt(m10 * m10 + m11 * m11);
                float ex = MathF.Atan2(-m12, cosX), ey, ez;
                if (cosX > 1e-4f)
                {
                    ey = MathF.Atan2(m02, m22);
                    ez = MathF.Atan2(m10, m11);
                }
                else
                {
                    // Entries (0,0) and (2,0) then hold only Y -+ Z.
                    float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
                    float m20 = 2f * (q.x * q.z - q.w * q.y);
                    ey = MathF.Atan2(-m20, m00);
                    ez = 0f;
                }
                return new Vector3(Wrap360(ex * Mathf.Rad2Deg), Wrap360(ey * Mathf.Rad2Deg), Wrap360(ez * Mathf.Rad2Deg));
            }
        }

        // The rotation that turns +Z to face forward with +Y as close to world up as possible.
        // A zero forward gives identity.
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            if (f == Vector3.zero)
                return identity;
            Vector3 r = Vector3.Cross(Vector3.up, f);
            if (r.magnitude < 1e-6f)
            {
                // Looking straight up or down leaves the roll open: keep the side axis on world +X.
                r = Vector3.right;
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        // Shortest-path interpolation at constant angular speed; t is clamped to 0..1.
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float cos = Dot(a, b);
            if (cos < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                cos = -cos;
            }
            if (cos > 0.9995f)
                return Nlerp(a, b, t);
            float angle = MathF.Acos(cos);
            float sin = MathF.Sin(angle);
            float wa = MathF.Sin((1f - t) * angle) / sin;
            float wb = MathF.Sin(t * angle) / sin;
            return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
        }

        // Shortest-path linear blend, renormalised; cheaper than Slerp, uneven in speed.
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f)
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Nlerp(a, b, Mathf.Clamp01(t));
        }

        // a * b applies b first, then a.
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v + w*t + (q.xyz x t) with t = 2 (q.xyz x v): the rotation for a unit quaternion.
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        private static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        private static Quaternion AxisRotation(Vector3 unitAxis, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad * 0.5f;
            float s = MathF.Sin(half);
            return new Quaternion(unitAxis.x * s, unitAxis.y * s, unitAxis.z * s, MathF.Cos(half));
        }

        private static Quaternion Nlerp(Quaternion a, Quaternion b, float t) => Normalized(new Quaternion(
            a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));

        private static Quaternion Normalized(Quaternion q)
        {
            float m = MathF.Sqrt(Dot(q, q));
            return m < 1e-12f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        // The rotation whose matrix has the orthonormal columns r (X), u (Y), f (Z).
        private static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
        {
            float trace = r.x + u.y + f.z;
            Quaternion q;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            else if (r.x > u.y && r.x > f.z)
            {
                float s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
                q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            else if (u.y > f.z)
            {
                float s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
                q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            else
            {
                float s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
                q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
            }
            return Normalized(q);
        }

        private static float Wrap360(float degrees)
        {
            float d = degrees % 360f;
            if (d < 0f)
                d += 360f;
            return d >= 360f ? 0f : d;
        }
    }

    // Channels are floats nominally in 0..1; nothing here clamps them.
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        // Unity documents its yellow as RGBA (1, 0.92, 0.016, 1), not pure (1, 1, 0).
        public static Color yellow => new Color(1f, 0.92f, 0.016f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);

        // Every channel, alpha included; t is clamped to 0..1.
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator +(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        public static Color operator -(Color a, Color b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        public static Color operator *(Color a, float d) => new Color(a.r * d, a.g * d, a.b * d, a.a * d);
    }

    // An axis-aligned rectangle from (x, y) with the given width and height.
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;
        public Vector2 size => new Vector2(width, height);
    }

    // An axis-aligned box: its centre and its full size; extents are half the size.
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => size * 0.5f;
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Tan(float f) => MathF.Tan(f);
        public static float Atan(float f) => MathF.Atan(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Log10(float f) => MathF.Log10(f);
        public static float Abs(float f) => Math.Abs(f);

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        // Halves round to the even neighbour (2.5 -> 2, 3.5 -> 4).
        public static float Round(float f) => MathF.Round(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static int FloorToInt(float f) => (int)MathF.Floor(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        // Equal within a relative 1e-6 (near zero, within a few of the smallest floats).
        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        // Where value lies between a and b, clamped to 0..1; 0 when a equals b.
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;

        // Lerp that turns the short way round, e.g. 350 toward 10 passes through 360.
        public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);

        // Hermite ease between from and to: slow at both ends; t is clamped to 0..1.
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = t * t * (3f - 2f * t);
            return from + (to - from) * t;
        }

        // Steps toward target by at most maxDelta without passing it.
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            float delta = target - current;
            return Math.Abs(delta) <= maxDelta ? target : current + Math.Sign(delta) * maxDelta;
        }

        // A critically damped spring toward target, advanced by this frame's Time.deltaTime: it
        // arrives in roughly smoothTime seconds and never overshoots.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) =>
            SmoothDamp(current, target, ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);

        private static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Math.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            // exp(-omega * dt) by its Taylor-fitted rational approximation.
            float k = omega * deltaTime;
            float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            float maxChange = maxSpeed * smoothTime;
            float change = Clamp(current - target, -maxChange, maxChange);
            float goal = current - change;
            float temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            float output = goal + (change + temp) * decay;
            if (target - current > 0f == output > target)
            {
                output = target;
                currentVelocity = deltaTime > 0f ? (output - target) / deltaTime : 0f;
            }
            return output;
        }

        // SmoothDamp for degrees, heading the short way round.
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime) =>
            SmoothDamp(current, current + DeltaAngle(current, target), ref currentVelocity, smoothTime, float.PositiveInfinity, Time.deltaTime);

        // The shortest signed turn from current to target, in -180..180.
        private static float DeltaAngle(float current, float target)
        {
            float delta = (target - current) % 360f;
            if (delta < 0f)
                delta += 360f;
            return delta > 180f ? delta - 360f : delta;
        }
    }

    // UnityEngine.Random: one shared generator.
    public static class Random
    {
        private static System.Random generator = new System.Random();

        // min inclusive, max exclusive; min when they are equal. With max below min the range
        // runs downward: (max, min].
        public static int Range(int min, int max)
        {
            if (max > min)
                return (int)generator.NextInt64(min, max);
            if (max < min)
                return (int)(min - generator.NextInt64(0, (long)min - max));
            return min;
        }

        // Both ends inclusive.
        public static float Range(float min, float max)
        {
            // Rounding in min + span * 1 could land a hair past max, so the result is kept inside.
            float result = min + (max - min) * value;
            return min <= max ? Math.Clamp(result, min, max) : Math.Clamp(result, max, min);
        }

        // 0 to 1, both inclusive.
        public static float value => (float)(generator.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));

        // A point uniformly spread over the disc of radius 1.
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(generator.NextDouble() * 2.0 * Math.PI);
                float radius = MathF.Sqrt(value);
                return new Vector2(radius * MathF.Cos(angle), radius * MathF.Sin(angle));
            }
        }
    }
}
