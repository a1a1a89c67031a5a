/*
 * Drives an orbit camera rig in which this object yaws, the pivot pitches at a fixed height, and
 * the slot hangs behind the pivot at the current distance. Go takes the starting yaw from the
 * object's current rotation and returns the slot. Each Update adds stick input to the angles and
 * eases both rotations toward them. When collider avoidance is on, Update also shortens the
 * distance so the slot stays in front of the nearest obstacle behind the pivot.
 */
using UnityEngine;
using CnControls;

public class Orbiter : BaseBehaviour
{
    [SerializeField] float height = 2f;
    [SerializeField] float offset = 4f;
    [SerializeField] float startVertical = -20f;
    /// <summary>
    /// x is the lowest and y the highest vertical angle in degrees. The pivot gets the negated
    /// value as its x rotation, so -20 becomes 20.
    /// </summary>
    [SerializeField] Vector2 rangeVertical = new Vector2(-70f, 30f);
    [SerializeField] float smoothTurning = 10f;
    [SerializeField] private bool avoidColliders = true;
    [SerializeField] private float clipMoveTime = 0.05f;
    [SerializeField] private float returnTime = 0.2f;
    [SerializeField] private float sphereCast = 0.1f;
    [SerializeField] private float closestDistance = 0.5f;
    [SerializeField] private Transform pivot;
    [SerializeField] private Transform slot;
    [SerializeField] private LayerMask ignoreColliders;

    /// <summary>
    /// Fixed buffers for the non-allocating physics queries; hits beyond 32 are not reported.
    /// </summary>
    private Collider[] overlaps = new Collider[32];
    private RaycastHit[] hits = new RaycastHit[32];
    private float horizontal, vertical;
    private Quaternion transformRot;
    private Quaternion pivotRot;
    private float distance;
    private float velocity;
    private Vector3 forward;
    private Vector3 right;

    public Transform Pivot { get { return pivot; } }
    public Transform Slot { get { return slot; } }
    public float Horizontal { get { return horizontal; } }
    public float Vertical { get { return vertical; } }
    public float Distance { get { return distance; } }

    public Transform Go()
    {
        Enable();

        // Starts fully extended, with no smoothing from an earlier distance.
        distance = offset;
        horizontal = transform.rotation.eulerAngles.y;
        vertical = startVertical;
        transformRot = Quaternion.Euler(0f, horizontal, 0f);
        // Only the pivot gets this rotation directly, because this object's rotation already
        // matches the yaw just read from it.
        pivotRot = Quaternion.Euler(-vertical, 0f, 0f);

        slot.localPosition = -Vector3.forward * distance;
        pivot.localRotation = pivotRot;

        return slot;
    }

    // Update is called once per frame
    void Update()
    {
        // calc
        var mouseX = CnInputManager.GetAxis("RotateX") * 0.19f;
        var mouseY = CnInputManager.GetAxis("RotateY") * 0.085f;
        horizontal += mouseX;
        // Only pitch is clamped; yaw keeps accumulating and Quaternion.Euler handles any size.
        vertical = Mathf.Clamp(vertical + mouseY, rangeVertical.x, rangeVertical.y);
        transformRot = Quaternion.Euler(0f, horizontal, 0f);
        pivotRot = Quaternion.Euler(-vertical, 0f, 0f);

        // anim
        pivot.localPosition = Vector3.up * height;
        // Without avoidance the slot stays at the full offset, and distance keeps its last value.
        slot.localPosition = -Vector3.forward * offset;
        // Each frame closes a fraction of the remaining angle: 10 × 0.016 ≈ 0.16 at 60 fps. Slerp
        // clamps the fraction to 1, so a long frame snaps to the target.
        transform.rotation = Quaternion.Slerp(transform.rotation, transformRot, smoothTurning * Time.deltaTime);
        pivot.localRotation = Quaternion.Slerp(pivot.localRotation, pivotRot, smoothTurning * Time.deltaTime);

        // no collide
        if (!avoidColliders) return;
        var distOrigin = offset;
        var pivotFwdOrigin = pivot.position + pivot.forward * sphereCast;
        int hitLength;
        // If a small sphere just ahead of the pivot already overlaps a collider, a sphere cast
        // would start inside it, so a ray is cast instead. Otherwise a sphere of radius sphereCast
        // is swept backward. Both ignore triggers and the ignoreColliders layers.
        if (Physics.OverlapSphereNonAlloc(pivotFwdOrigin, sphereCast, overlaps, ~(int)ignoreColliders, QueryTriggerInteraction.Ignore) > 0)
            hitLength = Physics.RaycastNonAlloc(pivotFwdOrigin + pivot.forward * sphereCast, -pivot.forward, hits, offset - sphereCast, ~(int)ignoreColliders, QueryTriggerInteraction.Ignore);
        else
            hitLength = Physics.SphereCastNonAlloc(pivotFwdOrigin, sphereCast, -pivot.forward, hits, offset + sphereCast, ~(int)ignoreColliders, QueryTriggerInteraction.Ignore);
        if (hitLength > 0)
        {
            // Non-allocating queries return hits in no set order, so the first hitLength entries
            // are sorted before hits[0] is used.
            Utils.SortHitsByDistance(hits, hitLength);
            // The hit's depth behind the pivot in pivot space: a point 3 units behind gives z =
            // -3, so the target distance is 3.
            distOrigin = -pivot.InverseTransformPoint(hits[0].point).z;
        }
        // Uses clipMoveTime when pulling in toward a closer obstacle and returnTime when moving
        // back out. With the defaults of 0.05 and 0.2 s, pulling in is four times quicker.
        distance = Mathf.SmoothDamp(distance, distOrigin, ref velocity, distance > distOrigin ? clipMoveTime : returnTime);
        // Even a hit right at the pivot leaves at least closestDistance, which is 0.5 by default.
        distance = Mathf.Clamp(distance, closestDistance, offset);
        slot.localPosition = -Vector3.forward * distance;
    }
}
