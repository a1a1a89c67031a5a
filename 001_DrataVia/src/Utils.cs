/*
 * Static helpers for geometry on the water plane (x, z), angle wrapping, shot scatter and
 * line-of-fire checks, sound volume conversion, time formatting and small Unity extensions.
 * AreShotObstacles and TimeSpanStr reuse static buffers between calls, so calls made from several
 * threads at once would share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Warship.Models.Data.Awards;
using Warship.Models.Rewards;
using Warship.Runtime.Data;
using DrataVia;
using MyEventArgsName = Boot.MyEventArgsName;

public static class Utils
{
    #region Public static methods
    /// <summary>
    /// RaycastNonAlloc fills at most this many hits, so any hits beyond 10 are ignored.
    /// </summary>
    private static RaycastHit[] _shotObstacleHits = new RaycastHit[10];
    public static float DistSquared(Vector2 a, Vector2 b)
    {
        // Squared planar distance; squaring removes the sign, so (0,0) to (3,4) gives 25.
        float dx = b.x - a.x;
        float dz = a.y - b.y;
        return dx * dx + dz * dz;
    }

    public static float Angle360(Vector2 from, Vector2 to, Vector2 right)
    {
        // Vector2.Angle is unsigned (0 to 180). When `to` lies more than 90 degrees from `right`,
        // the angle is mirrored. For example, with from (0,1), right (1,0) and to (-1,0), the
        // angle is 90, the angle to right is 180, and the result is 270.
        float angle = Vector2.Angle(from, to);
        if (Vector2.Angle(right, to) > 90)
        {
            return 360 - angle;
        }

        return angle;
    }

    public static Vector3 DispersePoint(Vector3 src, Vector3 dst, CannonballType type)
    {
        float dist = (dst - src).magnitude;
        // Scatter radius grows linearly with range; at distance 100 and dispersion 0.05 the
        // landing point moves up to 5 units in x and z, while y is kept.
        float w = dist * App.Backend.GetDispersion(type);
        var openntScatter = UnityEngine.Random.insideUnitCircle * w;
        return new Vector3(dst.x + openntScatter.x, dst.y, dst.z + openntScatter.y);
    }

    /// <summary>
    /// Casts a ray from 7 units above `me` towards `enemy`, as long as their horizontal distance.
    /// The result is true on the first hit on layer 9 or on any ship collider whose owner is not an
    /// enemy of `me`. Because any such hit counts, the unordered hit list needs no sorting here.
    /// </summary>
    public static bool AreShotObstacles(Ship me, Ship enemy)
    {
        const float height = 7f;
        int cnt = Physics.RaycastNonAlloc(me.transform.position + UnityEngine.Vector3.up * height, enemy.transform.position - me.transform.position,
            _shotObstacleHits, UnityEngine.Vector2.Distance(me.transform.position.GetXZ(), enemy.transform.position.GetXZ()));
        var res = false;
        for (int i = 0; i < cnt; i++)
        {
            RaycastHit hit = _shotObstacleHits[i];
            // Uses the attached rigidbody's GameObject when there is one, otherwise the collider's
            // own, and checks the layer and ShipCollider on that object.
            GameObject go = hit.rigidbody != null ? hit.rigidbody.gameObject : hit.collider.gameObject;
            if (go.layer == 9)
            {
                res = true;
                break;
            }

            var shipCollider = go.GetComponent<ShipCollider>();
            if (shipCollider != null)
            {
                if (!App.PlayersHolder.AreEnemies(me.PlayerId, shipCollider.Ship.PlayerId))
                {
                    res = true;
                    break;
                }
            }
        }

        return res;
    }

    private static ArabicToRomanConverter _converter = new ArabicToRomanConverter();
    public static string GetRankText(this int rank)
    {
        return _converter.Convert(rank);
    }

    public static float Drop3(float val)
    {
        // Rounds to three decimals, so 12.34567 becomes 12.346.
        return Mathf.Round(val * 1000) / 1000f;
    }

    public static void SortHitsByDistance(RaycastHit[] hits, int length)
    {
        // Sorts only the first `length` entries, nearest first, because RaycastNonAlloc returns
        // hits unordered and leaves stale entries beyond the count.
        Array.Sort(hits, 0, length, distanceHitComparer);
    }
    private static readonly DistanceHitComparer distanceHitComparer = new DistanceHitComparer();

    private class DistanceHitComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            return ((RaycastHit) x).distance.CompareTo(((RaycastHit) y).distance);
        }
    }

    public static Vector3 GetDragWorldPos(RectTransform transform, PointerEventData eventData)
    {
        Vector3 worldPos;
        // Projects the pointer's screen position onto the plane of the rect, using the camera that
        // handled the press.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(transform, eventData.position, eventData.pressEventCamera, out worldPos);

        return worldPos;
    }

    public static float RandomAngle()
    {
        // The int overload returns whole degrees from 0 to 359; 360 itself is never returned.
        return UnityEngine.Random.Range(0, 360);
    }

    public static Vector2 CirclePoint(Vector2 center, float radius, float angle)
    {
        // Angle 0 points along +y and grows clockwise: 0 gives (cx, cy + r) and 90 gives (cx + r,
        // cy).
        return new Vector2(center.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad),
            center.y + radius * Mathf.Cos(angle * Mathf.Deg2Rad));
    }

    public static float ClampAngle(float angle)
    {
        // Wraps into [0, 360] after rounding: -30 gives -30 + 360 × ceil(0.083) = 330, 725 gives
        // 725 − 720 = 5, and exactly 360 stays 360.
        angle = Drop3(angle);
        if (angle < 0)
            return angle + (360 * Mathf.CeilToInt(-angle / 360));
        if (angle > 360)
            return angle - (360 * (int) (angle / 360));

        return angle;
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Clamps before wrapping, so the limits apply to the raw angle; (-30, -45, 45) gives -30
        // and then 330.
        float val = Mathf.Clamp(angle, min, max);
        return ClampAngle(val);
    }

    public static float WrapAngle(float angle)
    {
        // Shifts by only one 360 step, so the result lands in [-180, 180] only for inputs in
        // (-540, 540); 270 gives -90, but 600 gives 240.
        if (angle > 180)
            angle -= 360;
        else if (angle < -180)
            angle += 360;

        return angle;
    }

    public static double SecondsNow()
    {
        // Uses the local clock, so a change to system time or time zone shifts the result.
        return (DateTime.Now - DateTime.MinValue).TotalSeconds;
    }

    //checks if distance between points is less than dist param
    public static bool PlaneDistCloser(Vector3 a, Vector3 b, float dist)
    {
        float dx = b.x - a.x;
        float dz = a.z - b.z;
        // Compares squared values to avoid a square root; y is ignored, and a distance exactly
        // equal to dist is not closer.
        return (dx * dx + dz * dz) < dist * dist;
    }
    //checks if distance between points is more than dist param
    public static bool PlaneDistFarther(Vector3 a, Vector3 b, float dist)
    {
        // Because of the strict comparison, a distance exactly equal to dist counts as farther.
        return !PlaneDistCloser(a, b, dist);
    }

    public static float PlaneDistSquared(this Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x;
        float dz = a.z - b.z;
        return dx * dx + dz * dz;
    }

    // performs an AudioSource.volume conversion from linear to decibel
    public static float SoundLinearToDecibel(float linear)
    {
        // Clamped to [0, 1]: 1 gives 0 dB and 0.5 gives about -6.02 dB. The -80 floor equals 20 ×
        // log10(0.0001), so the curve meets it without a jump.
        linear = Mathf.Clamp01(linear);
        return linear > 0.0001f ? 20.0f * Mathf.Log10(linear) : -80.0f;
    }

    // performs an AudioSource.volume conversion from decibel to linear
    public static float SoundDecibelToLinear(float dB)
    {
        // Inverse of the above, but -80 gives 0.0001 rather than 0, and positive dB values give
        // results above 1 because nothing is clamped.
        return Mathf.Pow(10.0f, dB / 20.0f);
    }

    private static StringFast str = new StringFast(32);
    public static string TimeSpanStr(TimeSpan ts)
    {
        // TimeSpan.Minutes is only the 0 to 59 component, so 1h05m07s prints "5:07"; seconds get
        // padded to two digits, minutes do not.
        str.S(ts.Minutes).A(":");
        if (ts.Seconds < 10) str.A("0");
        return str.A(ts.Seconds).ToString();
    }

    /// <summary>
    /// The point on the water plane: (x, z).
    /// </summary>
    public static Vector2 GetXZ(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    /// <summary>
    /// The point brought down to the water plane: (x, 0, z).
    /// </summary>
    public static Vector3 GetX0Z(this Vector3 v)
    {
        return new Vector3(v.x, 0f, v.z);
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        // Color is a struct, so the caller's value is unchanged and the copy with the new alpha is
        // returned.
        color.a = alpha;
        return color;
    }

    public static string ToStringNullOk(this int? value)
    {
        // Null is written as the text "null" rather than as an empty string.
        return value.HasValue ? value.Value.ToString() : "null";
    }

    public static void KillAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            // Destroy is deferred until the end of the frame, so the children stay in place while
            // this loop walks them.
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Plays the animation, then calls back once it has stopped playing.
    /// </summary>
    public static System.Collections.IEnumerator PlayEnd(this Animation animation, Action callback)
    {
        // Must be run as a coroutine; isPlaying is checked once per frame. If the animation is not
        // playing right after Play, the callback runs at once.
        animation.Play();
        while (animation.isPlaying)
        {
            yield return null;
        }
        callback();
    }
    #endregion
}
