/*
 * ScriptableObject that keeps a stream of wind spark effects flowing around a ship. On load it
 * precomputes 2D points from UniformPoissonDiskSampler.SampleCircle. Init binds it to a ship,
 * reads the match wind and starts a loop on that ship that spawns sparks at those points until the
 * live count reaches the cap. Each spark subscribes to WindChanged so wind changes from the ship
 * reach every live spark, and each spark's Died event despawns it and frees a slot. DeInit
 * detaches from the ship and stops the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace DrataVia
{
    /// <summary>
    /// Single shared System.Random instance; the spawner itself draws from UnityEngine.Random.
    /// </summary>
    public static class RandomHelper
    {
        public static readonly System.Random Random = new System.Random();
    }

    [CreateAssetMenu(menuName = "ScriptableObjects/Make New WindSparksSpawner")]
    public class WindSparksSpawner : ScriptableObject
    {
        [Header("Wind Spark Prefab")]
        [SerializeField]
        private WindSpark windSparkPrefab;

        [Header("Status")]
        [ShowOnly]
        public bool isActive;
        [Header("Settings")]
        [SerializeField]
        private float spawnerOffset = 100;
        [SerializeField]
        private float spawnerRadius = 70f;
        [SerializeField]
        private int amountOfSparks = 50;
        [ShowOnly]
        [SerializeField]
        private int SpawnedSparks;
        [SerializeField]
        private float sampleRadius = 10f;
        [SerializeField]
        private float emissionOverSecond = 20;
        [SerializeField]
        private float emissionTimeRandom=0.5f;
        [SerializeField]
        private float sparkLifetime=5f;
        [SerializeField]
        private float sparkSpeed=10f;
        
        List<Vector2> pointsField;
        
        private Vector3 direction=Vector3.right;
        private Vector3 fullOffset; 
        private Ship ship;
        private Coroutine spawnCoroutine;

        
        private event Action<Vector3> WindChanged; 
        
        private void Awake()
        {
            var sw = new Stopwatch();
            sw.Start();
            pointsField = UniformPoissonDiskSampler.SampleCircle(Vector2.zero, spawnerRadius, sampleRadius);
            sw.Stop();

            Debug.Log("Poisson Disk Sampling took " + sw.ElapsedMilliseconds + "ms");
            Debug.Log($"Sampler points num = {pointsField.Count}");
        }
       
        public void Init(Ship parentShip) {
            Boot.PreSpawn(windSparkPrefab.gameObject);
            ship = parentShip;
            direction = App.Match.windDirection; 
            ship.WindChanged += WindChangedHandler;
            // Caps the live spark count at the number of sample points, so asking for 50 with 38
            // points gives 38.
            if (pointsField.Count < amountOfSparks) {
                amountOfSparks = pointsField.Count;
            }
            
            SpawnedSparks = 0;
            if (ship != null) {
                // A zero wind direction leaves the loop idle until WindChangedHandler receives a
                // non-zero one.
                isActive = direction != Vector3.zero;
                // A ScriptableObject cannot run coroutines itself, so the ship hosts the spawn
                // loop.
                spawnCoroutine = ship.StartCoroutine(WindSparksSpawnRoutine());
            }
        }

        public void DeInit()
        {
            isActive = false;
            if (ship != null) {
                ship.WindChanged -= WindChangedHandler;
                if (spawnCoroutine != null)
                {
                    ship.StopCoroutine(spawnCoroutine);
                }
            }
            
        }

        
        private void WindChangedHandler(Vector3 dir)
        {
            direction = dir;
            isActive = dir != Vector3.zero;
            WindChanged?.Invoke(dir);      
        }

        IEnumerator WindSparksSpawnRoutine()
        {
              var spawnPointsEnumerator = pointsField.GetEnumerator();
               
            while (true)
            {
                if (isActive && SpawnedSparks<amountOfSparks)
                {
                    fullOffset = ship.transform.position+ship.transform.forward*spawnerOffset;
                    // When the point list runs out, a fresh enumerator starts again from the first
                    // point, so spawn positions repeat in the same order.
                    if (!spawnPointsEnumerator.MoveNext())
                    {
                        spawnPointsEnumerator.Dispose();
                        spawnPointsEnumerator = pointsField.GetEnumerator();
                        spawnPointsEnumerator.MoveNext();
                    }
                    var startPos = spawnPointsEnumerator.Current;
                    
                    // With the defaults, the spark starts sparkSpeed × sparkLifetime / 2 = 10 ×
                    // 2.5 = 25 units upwind of the point spawnerOffset ahead of the ship. The
                    // sample point then shifts it across the XZ plane.
                    var fullDirection = direction * -sparkSpeed * (sparkLifetime / 2);
                    var shift = fullOffset+ fullDirection + new Vector3(startPos.x, 0, startPos.y);
                    var sparkSpawned = Boot.Spawn(windSparkPrefab.gameObject).GetComponent<WindSpark>();
                    
                    WindChanged += sparkSpawned.WindChangedHandler;
                    sparkSpawned.Died += HandleSpikeDied;

                    sparkSpawned.transform.position = shift;
                    
                    // Yaw that turns the spark's forward axis onto the wind direction around the
                    // world up axis.
                    var angle = Vector3.SignedAngle(Vector3.forward, direction, Vector3.up);
                    sparkSpawned.transform.eulerAngles = new Vector3(0, angle, 0);
                        
                    sparkSpawned.Init(sparkLifetime,direction,sparkSpeed);
                    
                    SpawnedSparks += 1;
                }

                // With the defaults the delay falls between 1/20.5 ≈ 0.049 s and 1/19.5 ≈ 0.051 s.
                // Abs keeps it positive if the jitter exceeds the rate.
                yield return new WaitForSeconds((1f / Mathf.Abs(emissionOverSecond + Random.Range(-emissionTimeRandom, emissionTimeRandom))));
            }
        }

        void HandleSpikeDied(object sender, EventArgs e)
        {
            var sparkEffect = (WindSpark) sender;
            sparkEffect.Died -= HandleSpikeDied;
            // Both handlers are detached before despawning, so the event lists don't keep growing
            // with dead sparks.
            WindChanged -= sparkEffect.WindChangedHandler;
            Boot.Despawn(sparkEffect.gameObject);
            SpawnedSparks -= 1;
        }

        
    }
}
