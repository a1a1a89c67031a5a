/*
 * Drives a third-person orbit rig. The root follows a target transform or a fixed point and yaws,
 * a child Pivot at pivotHeight pitches, and a grandchild CamSlot sits slotOffset behind the pivot.
 * Init runs on OnSpawn and creates Pivot and CamSlot, which SetTarget and UpdateCam need.
 * UpdateCam is fed rotation deltas, smooths toward the new angles and, unless colliders are
 * ignored, pulls CamSlot in front of blocking geometry.
 */
using UnityEngine;

public class OrbitCamera : BaseObj {

    [SerializeField] private float pivotHeight = 4;
    [SerializeField] private float slotOffset = 7f;
    [SerializeField] private float startHorizontal;
    [SerializeField] private float startVertical = -20f;
    [SerializeField] private Vector2 rangeVertical = new Vector2(-70, 30);
    [SerializeField] private float smoothTurning = 10;
    [SerializeField] private bool ignoreColliders;
    [SerializeField] private LayerMask ignoreColliderLayers;
    [SerializeField] private float clipMoveTime = 0.05f;
    [SerializeField] private float returnTime = 0.2f;
    [SerializeField] private float sphereCast = 0.1f;
    [SerializeField] private float closestDistance = 0.5f;

    /// <summary>
    /// When null, the rig follows staticPoint instead.
    /// </summary>
    private Transform target;
    private Vector3 staticPoint;
    private Transform pivot;
    private Transform camSlot;

    private float horizontal, vertical;
    private Quaternion transformRot;
    private Quaternion pivotRot;

    private Collider[] overlaps;
    private RaycastHit[] hits;
    private float slotDistance;
    private float slotMoveVelocity = 0f;

    private bool inited;

    public Transform Target { get { return target; } }
    public Transform Pivot { get { return pivot; } }
    public Transform CamSlot { get { return camSlot; } }

    public float PivotHeight { get { return pivotHeight; } }
    public float SlotOffset { get { return slotOffset; } }
    public float SlotDistance { get { return slotDistance; } }
    public float Horizontal { get { return horizontal; } }
    public float Vertical { get { return vertical; } }

    protected override void OnSpawn() {
        Init();
    }

    private void Init() {
        if (inited) {
            return;
        }

        transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

        GameObject _pivot = new GameObject("Pivot");
        pivot = _pivot.transform;
        pivot.SetParent(transform, false);

        GameObject _camSlot = new GameObject("CamSlot");
        camSlot = _camSlot.transform;
        camSlot.SetParent(pivot, false);

        // These buffers are reused by the non-allocating physics queries, and results past 32 are
        // dropped.
        overlaps = new Collider[32];
        hits = new RaycastHit[32];

        inited = true;
    }

    public void SetTarget(Vector3 point) {
        target = null;
        staticPoint = point;
        transform.position = staticPoint;
        pivot.localPosition = Vector3.up * pivotHeight;
        camSlot.localPosition = -Vector3.forward * slotOffset;
        slotDistance = slotOffset;
        horizontal = startHorizontal;
        vertical = startVertical;

        transformRot = Quaternion.Euler(0f, horizontal, 0f);
        // vertical is negated into the X rotation. With startVertical -20, the pivot pitches 20
        // degrees down, so the camera behind it sits above the pivot and looks down.
        pivotRot = Quaternion.Euler(-vertical, 0f, 0f);

        transform.localRotation = transformRot;
        pivot.localRotation = pivotRot;
    }

    public void SetTarget(Transform _target) {
        // First parks the rig at the old target's position as a static point, so passing null
        // leaves the camera where the old target was.
        if (target != null) {
            SetTarget(target.position);
        }

        target = _target;
        if (target == null) {
            return;
        }
        transform.position = target.position;
        pivot.localPosition = Vector3.up * pivotHeight;
        camSlot.localPosition = -Vector3.forward * slotOffset;
        slotDistance = slotOffset;
        horizontal = target.rotation.eulerAngles.y + startHorizontal;
        // eulerAngles.x lies in 0..360 and is not clamped here; the next UpdateCam clamps vertical
        // into rangeVertical.
        vertical = -target.rotation.eulerAngles.x + startVertical;

        transformRot = Quaternion.Euler(0f, horizontal, 0f);
        pivotRot = Quaternion.Euler(-vertical, 0f, 0f);

        transform.localRotation = transformRot;
        pivot.localRotation = pivotRot;
    }

    public void UpdateCam(float rotateHorizontal, float rotateVertical) {
        transform.position = target == null ? staticPoint : target.position;
        pivot.localPosition = Vector3.up * pivotHeight;
        // Resets CamSlot to the full offset. ProtectFromCollision then pulls it in, or it stays
        // there when colliders are ignored.
        camSlot.localPosition = -Vector3.forward * slotOffset;

        horizontal += rotateHorizontal;
        // horizontal is unbounded, and vertical stays within rangeVertical, for example -70..30.
        vertical = Mathf.Clamp(vertical + rotateVertical, rangeVertical.x, rangeVertical.y);

        transformRot = Quaternion.Euler(0f, horizontal, 0f);
        pivotRot = Quaternion.Euler(-vertical, 0f, 0f);

        // The interpolation factor is smoothTurning*deltaTime. At 10 and 60 fps, each frame covers
        // about a sixth of the remaining angle.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, transformRot, smoothTurning * Time.deltaTime);
        pivot.localRotation = Quaternion.Slerp(pivot.localRotation, pivotRot, smoothTurning * Time.deltaTime);

        if (ignoreColliders) {
            return;
        }

        ProtectFromCollision();
    }

    #region IGNORE_COLLIDERS

    public bool IgnoreColliders {
        get { return ignoreColliders; }
    }

    public void SetIgnoreColliders(bool val) {
        if (ignoreColliders == val) {
            return;
        }
        ignoreColliders = val;
        if (!ignoreColliders) {
            return;
        }
        // Turning collision checks off snaps the slot straight back to the full offset.
        slotDistance = slotOffset;
        camSlot.localPosition = -Vector3.forward * slotDistance;
    }

    #endregion

    private void ProtectFromCollision() {
        float dist = slotOffset;

        Vector3 start = pivot.position + pivot.forward * sphereCast;
        int hitsCount;
        // The inverted mask queries every layer except ignoreColliderLayers, and triggers are
        // skipped.
        int overlapsCount = Physics.OverlapSphereNonAlloc(start, sphereCast, overlaps, ~ignoreColliderLayers, QueryTriggerInteraction.Ignore);
        // A sphere cast misses colliders it starts inside, so when the start sphere already
        // overlaps, a thin ray from further forward is used instead.
        if (overlapsCount > 0) {
            hitsCount = Physics.RaycastNonAlloc(start + pivot.forward * sphereCast, -pivot.forward, hits, slotOffset - sphereCast, ~ignoreColliderLayers, QueryTriggerInteraction.Ignore);
        } else {
            hitsCount = Physics.SphereCastNonAlloc(start, sphereCast, -pivot.forward, hits, slotOffset + sphereCast, ~ignoreColliderLayers, QueryTriggerInteraction.Ignore);
        }
        if (hitsCount > 0) {
            Utils.SortHitsByDistance(hits, hitsCount);
            // The camera lies along the pivot's local -Z, so the negated local z of the hit is its
            // distance behind the pivot.
            dist = -pivot.InverseTransformPoint(hits[0].point).z;
        }
        // Moves in over clipMoveTime when blocked nearer and eases back out over returnTime, for
        // example 0.05 s versus 0.2 s.
        slotDistance = Mathf.SmoothDamp(slotDistance, dist, ref slotMoveVelocity, slotDistance > dist ? clipMoveTime : returnTime);
        // Keeps the camera between closestDistance and slotOffset, for example 0.5 to 7.
        slotDistance = Mathf.Clamp(slotDistance, closestDistance, slotOffset);
        camSlot.localPosition = -Vector3.forward * slotDistance;
    }
}
