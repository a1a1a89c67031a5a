/*
 * Places one border strip along a single side of the battle map and fades it in as a tracked
 * transform nears or leaves the map bounds. Init must run after spawn: it stores the side and
 * tracked transform, caches the four bound coordinates from App.MapBattle, and positions, rotates
 * and scales the strip. Update recomputes the alpha each frame, and OnDespawn clears the tracked
 * transform so updates stop.
 */
using Warship.PhotonPlugin.Client.Contracts.Enums;
using UnityEngine;

namespace DrataVia
{
	public class MapEdgeView : BaseObj
	{
		[SerializeField] private float edgeSize = 10f;
		[SerializeField] private float offsetY = 4.9f;
		[SerializeField] private float scaleY = 2f;
		[SerializeField] private float hideDistance = 200f;

		Broadside side;
		Transform track;
		Renderer render;
		/// <summary>
		/// Map bounds on X and Z; these stay zero if Init found no App.MapBattle.
		/// </summary>
		float xpos, xneg, zpos, zneg;

		void Awake()
		{
			render = GetComponent<Renderer>();
		}

		public MapEdgeView Init(Broadside _side, Transform _track)
		{
			side = _side;
			track = _track;

			if (App.MapBattle != null && transform != null)
			{
				var center = App.MapBattle.MapCenter;
				var size = App.MapBattle.MapSize;
				var half = App.MapBattle.MapHalfSize;
				xpos = center.x + half.x;
				xneg = center.x - half.x;
				zpos = center.z + half.y;
				zneg = center.z - half.y;

				switch (side)
				{
					case Broadside.Left:
						transform.position = new Vector3(xpos, offsetY * scaleY, center.z);
						transform.rotation = Quaternion.Euler(90f, 90f, 0f);
						// Stretches the strip along the side; e.g. a size.y of 1000 with edgeSize
						// 10 gives a scale of 100.
						transform.localScale = new Vector3(size.y / edgeSize, 1f, scaleY);
						break;
					case Broadside.Right:
						transform.position = new Vector3(xneg, offsetY * scaleY, center.z);
						transform.rotation = Quaternion.Euler(90f, 90f, 0f);
						transform.localScale = new Vector3(size.y / edgeSize, 1f, scaleY);
						break;
					case Broadside.Back:
						transform.position = new Vector3(center.x, offsetY * scaleY, zneg);
						transform.rotation = Quaternion.Euler(90f, 0f, 0f);
						transform.localScale = new Vector3(size.x / edgeSize, 1f, scaleY);
						break;
					case Broadside.Front:
						transform.position = new Vector3(center.x, offsetY * scaleY, zpos);
						transform.rotation = Quaternion.Euler(90f, 0f, 0f);
						transform.localScale = new Vector3(size.x / edgeSize, 1f, scaleY);
						break;
					// Broadside.None, which OnDespawn assigns, lands here.
					default: throw new System.NotSupportedException($"Unknown Broadside \"{side}\"");
				}
			}

			return this;
		}

		protected override void OnDespawn()
		{
			side = Broadside.None;
			track = null;
		}

		void Update()
		{
			if (track == null)
				return;

			float opacity = 0f;
			var pos = track.transform.position;

			// out
			if (pos.x > xpos || pos.x < xneg || pos.z > zpos || pos.z < zneg)
			{
				opacity = 1f;
			}
			else if (pos.x > xpos - hideDistance)
			{
				opacity = Mathf.Clamp01(1f - Mathf.Abs(pos.x - xpos) / hideDistance);
			}
			else if (pos.x < xneg + hideDistance)
			{
				opacity = Mathf.Clamp01(1f - Mathf.Abs(pos.x - xneg) / hideDistance);
			}
			else if (pos.z > zpos - hideDistance)
			{
				opacity = Mathf.Clamp01(1f - Mathf.Abs(pos.z - zpos) / hideDistance);
			}
			else if (pos.z < zneg + hideDistance)
			{
				opacity = Mathf.Clamp01(1f - Mathf.Abs(pos.z - zneg) / hideDistance);
			}

			// This writes to the shared material, so every renderer using that material gets this
			// alpha.
			render.sharedMaterial.SetColor(Constants.Shader_Color, new Color(1f, 1f, 1f, opacity));
		}
	}
}
