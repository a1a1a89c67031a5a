/*
 * Shows one weapon firing arc as a flat mesh above its parent and reports trigger contacts through
 * events. Init takes the cached mesh for the arc, aims it at the arc's centre, tags it by team,
 * sizes a trigger box to the mesh bounds and adds a kinematic Rigidbody. The four Set methods swap
 * the shared material to show the weapon state.
 */
using UnityEngine;
using System;

namespace DrataVia
{
	public class SectorView : BaseObj
	{
		public int playerTeam = -1;

		[SerializeField] MeshFilter filter;
		[SerializeField] MeshRenderer render;


		[SerializeField] Material matSectorReady;
		[SerializeField] Material matSectorLoading;
		[SerializeField] Material matSectorPrepare;
		[SerializeField] Material matSectorOnTarget;

		private BoxCollider sectorCollider;

		public event Action<Collider> OnCollisionEnter;
		public event Action<Collider> OnCollisionExit;
		public event Action<Collider> OnCollisionStay;
		protected override void OnSpawn ()
		{
			
		}
		public void Init(int near, int far, int min, int max, int width, int team)
		{
			playerTeam = team;
			// The arc is cut into 10 for the mesh lookup, so a 120-degree arc gives split angle
			// 12.
			filter.sharedMesh = SectorMeshCache.Instance.GetSectorDivided(near, far, GetAngle(min, max), width, 10);

			render.sharedMaterial = matSectorReady;
			transform.localPosition = new Vector3(0, 0.8F, 0);
			// The wedge faces the centre of its arc, wrapping arcs included. Min 30 and max 150 face the wedge
			// at 90 degrees.
			if (min < max)
			{
				transform.localRotation = Quaternion.Euler(0, min + ((max-min)/2),0);
			}
			else
			{
				transform.localRotation = Quaternion.Euler(0, min + (GetAngle(min, max)/2),0);
			}

			gameObject.tag = "SectorViewTeam" + team.ToString();

			sectorCollider = gameObject.GetComponent<BoxCollider>();

			if (sectorCollider == null)
			{
				sectorCollider = gameObject.AddComponent<BoxCollider>();
			}

			// Unity raises trigger callbacks only when one of the two colliders has a Rigidbody; a
			// kinematic one is not moved by physics.
			sectorCollider.size = filter.sharedMesh.bounds.size;
			sectorCollider.center = filter.sharedMesh.bounds.center;
			sectorCollider.isTrigger = true;

			var rb = gameObject.GetComponent<Rigidbody>();
			if (rb == null)
			{
				rb = gameObject.AddComponent<Rigidbody>();
			}

			rb.isKinematic = true;

			Disable();
		}

		private int GetAngle(int min, int max)
		{
			if (min < max)
			{
				return max-min;
			}
			else
			{
				// Arcs that cross 0 degrees wrap: min 300 and max 60 give 360 - 300 + 60 = 120.
				// Equal min and max give 360.
				return 360 - min + max;
			}
		}
		
		void OnTriggerEnter(Collider other) 
		{
            OnCollisionEnter?.Invoke(other);
		}
		
		void OnTriggerExit(Collider other) 
		{
            OnCollisionExit?.Invoke(other);
		}

		void OnTriggerStay(Collider other)
		{
			OnCollisionStay?.Invoke(other);
		}

		public void SetReady()
		{
			render.sharedMaterial = matSectorReady;
		}

		public void SetLoading()
		{
			render.sharedMaterial = matSectorLoading;
		}

		public void SetPrepare()
		{
			render.sharedMaterial = matSectorPrepare;
		}

		public void SetOnTarget()
		{
			render.sharedMaterial = matSectorOnTarget;
		}
	}
}
