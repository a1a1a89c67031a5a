/*
 * A short-lived sprite that drifts along a wind direction, turns to face it and takes its alpha
 * from alphaInLifetime over its lifetime. Init arms it with a lifetime, direction and speed. While
 * active, Update moves and rotates it, raises Died once the lifetime is reached and then clears
 * isActive. WindChangedHandler redirects it, or, on a zero wind, jumps its lifetime ahead to the
 * curve's second-to-last key so only the end of the curve remains.
 */
using System;
using UnityEngine;

public class WindSpark : BaseObj
{  
    [SerializeField] private float rotationTowardWindSpeed = 6f;
    
    [ShowOnly] [SerializeField] private float currentLifetime;
    /// <summary>
    /// Gates all per-frame work; Awake sets it to false and Init sets it to true.
    /// </summary>
    [ShowOnly] [SerializeField] public bool isActive;
    [ShowOnly] [SerializeField] private float timeToLive;
    [ShowOnly] [SerializeField] private Vector3 direction;
    [ShowOnly] [SerializeField] private float speed;
    SpriteRenderer spriteRenderer;
    TypedPool sparksPool;
    public event EventHandler Died;

    /// <summary>
    /// Sampled with the lifetime normalized to the range 0 to 1, so key times on the curve are
    /// fractions of timeToLive.
    /// </summary>
    [SerializeField] private AnimationCurve alphaInLifetime;
    

    private void Awake()
    {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
        isActive = false;

        if (spriteRenderer != null)
        {
            // The sprite starts fully transparent, so a spark that has not been initialized does
            // not show.
            Color temp = spriteRenderer.color.SetAlpha(0);
            spriteRenderer.color = temp;
        }
    }

    public void Init(float timeToLive, Vector3 direction, float speed)
    {
        currentLifetime = 0;
        this.timeToLive = timeToLive;
        this.direction = direction;
        this.speed = speed;
        this.isActive = true;
    }

    void Update()
    {
        if (isActive)
        {
            currentLifetime += Time.deltaTime;

            // Movement is in world space and scaled by frame time: direction (1,0,0), speed 2 and
            // a 0.5 s frame move it 1 unit along x.
            var distance = direction * speed * Time.deltaTime;
            transform.Translate(distance, Space.World);

            if (currentLifetime >= timeToLive)
            {
                // Died is raised before the alpha is zeroed and isActive is cleared, so handlers
                // still see the spark as active.
                Died?.Invoke(this, EventArgs.Empty);
                {
                    if (spriteRenderer != null)
                    {
                        Color temp = spriteRenderer.color.SetAlpha(0);
                        spriteRenderer.color = temp;
                    }
                }

                isActive = false;
            }

            // Найдем вектор ветра в виде кватерниона
            Quaternion endRotation = Quaternion.LookRotation(
                Vector3.RotateTowards(
                    transform.forward,
                    direction,
                    rotationTowardWindSpeed * Time.deltaTime,
                    0f));

            // RotateTowards turns forward toward the wind by at most rotationTowardWindSpeed *
            // deltaTime radians per frame, so the default of 6 allows up to 6 radians a second.
            transform.rotation = endRotation;


            if (alphaInLifetime != null)
            {
                // The clamp makes a lifetime past timeToLive still sample the curve's end; a
                // timeToLive of 2 and a lifetime of 0.5 sample at 0.25.
                float normalizedLifetime = Mathf.Clamp(currentLifetime / timeToLive, 0f, 1f);
                float targetAlpha = alphaInLifetime.Evaluate(normalizedLifetime);
                {
                    if (spriteRenderer != null)
                    {
                        Color temp = spriteRenderer.color.SetAlpha(targetAlpha);
                        spriteRenderer.color = temp;
                    }
                }               
            }
        }
    }

    public void WindChangedHandler(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            // The second-to-last keyframe's time multiplied by timeToLive sets the new lifetime;
            // with a timeToLive of 4 and that key at 0.75, the lifetime jumps to 3. The curve
            // needs at least two keys here.
            Keyframe last = alphaInLifetime.keys[alphaInLifetime.keys.Length - 2];
            float lastKeySecond = last.time;
            float time = timeToLive * lastKeySecond;
            currentLifetime = time;
        }
        else
        {
            // A non-zero wind only redirects the spark; lifetime and speed are kept, and Update
            // turns the sprite toward the new direction gradually.
            direction = dir;
        }
    }
}
