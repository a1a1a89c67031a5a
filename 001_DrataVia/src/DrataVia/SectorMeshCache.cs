/*
 * A lazily created singleton that builds flat quad meshes for weapon sectors and keeps each one it
 * builds. The key is near radius, far radius, angle, width and split angle, so equal requests
 * share one Mesh. Entries are never removed, so each distinct parameter set holds a mesh for the
 * life of the cache.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrataVia
{
	public class SectorMeshCache
	{

		private static SectorMeshCache instance;

		public static SectorMeshCache Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new SectorMeshCache();
				}
				return instance;
			}
		}

		private Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<float, Dictionary<int, Mesh> > > > > mapNear = new Dictionary<int, Dictionary<int, Dictionary<int, Dictionary<float, Dictionary<int, Mesh> > > > >();


		private SectorMeshCache () {
		}

		public Mesh GetSectorDivided(int nearRadius, int farRadius, int angle, int width, int division)
		{
			// The split angle is angle divided by division in integer arithmetic: angle 120 and
			// division 10 give 12, and angle 15 gives 1. A division of 0 throws
			// DivideByZeroException.
			return GetSector (nearRadius,farRadius,angle, width, angle / division);
		}



		public Mesh GetSector(int nearRadius, int farRadius, int angle, float width, int splitAngle)
		{
			// A width of 0 is replaced by 20 before the lookup, so requests with 0 and with 20
			// return the same mesh.
			if(width == 0f)  {
				width = 20f;
			}

			// Lookup nests by near radius, then far radius, then angle, then width, then splitAngle.
			Dictionary<int, Dictionary<int, Dictionary<float, Dictionary<int, Mesh> > > > mapRaduis = null;

			if (!mapNear.TryGetValue (nearRadius, out mapRaduis)){
				mapRaduis = new Dictionary<int, Dictionary<int, Dictionary<float, Dictionary<int, Mesh> > > >();
				mapNear.Add(nearRadius, mapRaduis);
			}

			Dictionary<int, Dictionary<float, Dictionary<int, Mesh>>> mapAngle = null;

			if (!mapRaduis.TryGetValue (farRadius, out mapAngle)){
				mapAngle = new Dictionary<int, Dictionary<float, Dictionary<int, Mesh>>>();
				mapRaduis.Add(farRadius, mapAngle);
			}

			Dictionary<float, Dictionary<int, Mesh>> mapWidth = null;

			if (!mapAngle.TryGetValue (angle, out mapWidth)){
				mapWidth = new Dictionary<float, Dictionary<int, Mesh>>();
				mapAngle.Add(angle, mapWidth);
			}



			Dictionary<int, Mesh> mapSplit = null;

			if (!mapWidth.TryGetValue (width, out mapSplit)){
				mapSplit = new Dictionary<int, Mesh>();
				mapWidth.Add(width, mapSplit);
			}

			Mesh mesh = null;

			if (!mapSplit.TryGetValue (splitAngle, out mesh)){
				// Half the width is passed, so the quad spans the full width: width 20 gives x
				// from -10 to 10.
				mesh = GenerateMesh(nearRadius, farRadius, width * 0.5f, splitAngle);
				mapSplit.Add(splitAngle, mesh);
			}

			return mesh;
		}

		private Mesh GenerateMesh(int nearRaduis, int farRadius, float width, int splitAngle)
		{
			var mesh = new Mesh();

			// A rectangle in the XZ plane from the origin out to farRadius along +Z, with UVs
			// running 0 to 1 across it; triangles 0,1,2 and 2,3,0 split it into two halves.
			mesh.vertices = new Vector3[]{
				new Vector3(-width, 0, 0),
				new Vector3(width, 0, 0), 
				new Vector3(width, 0, farRadius), 
				new Vector3(-width, 0, farRadius)};

			mesh.uv = new Vector2[]{
				new Vector2( 0,  0), 
				new Vector2( 1,  0), 
				new Vector2( 1,  1), 
				new Vector2( 0,  1),
				};

			

			mesh.triangles = new int[]{0, 1, 2, 2, 3, 0};

			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			mesh.RecalculateTangents();

			return mesh;
		}
	}
}
