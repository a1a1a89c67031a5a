/*
 * Animates one blend shape of a skinned mesh between max while disabled and min while enabled, at
 * a fixed rate per second, provided Update is called every frame. It also sets the shader cutoff
 * and main texture on that renderer's material.
 */
using UnityEngine;

namespace DrataVia 
{
	public class SailsRenderer 
	{
		private float value;
		private bool enabled;

		private bool prevEnabled = false;

		public SkinnedMeshRenderer Renderer { get { return renderer; } }

		private SkinnedMeshRenderer renderer;
		private int blendShapeIndex;
		private float min;
		private float max;
		private float speed;

		public SailsRenderer(SkinnedMeshRenderer renderer, int blendShapeIndex, float min, float max, float speed) 
		{
			this.renderer = renderer;
			this.blendShapeIndex = blendShapeIndex;
			this.min = min;
			this.max = max;
			this.speed = speed;
			this.enabled= false;
			// Starts at the max end, which is where a disabled renderer rests, so nothing animates
			// until SetEnabled(true).
			this.value = max;
			renderer.SetBlendShapeWeight(blendShapeIndex, value);
		}

		public void SetCutoff(float value)
		{
			// renderer.material gives this renderer its own copy of the material, so other
			// renderers sharing it are unaffected.
			renderer.material.SetFloat(Constants.Shader_Cutoff, value);
		}

		public void SetTexture(Texture tex)
		{
			renderer.material.SetTexture(Constants.Shader_MainTex, tex);
		}

		public void SetEnabled(bool enabled)
		{
			this.enabled = enabled;
		}

		public void Update() 
		{

			if (enabled != prevEnabled)
			{
				prevEnabled = enabled;
			}

			if (enabled && value > min) 
			{
				// MoveTowards never overshoots; with speed 50 and min 0, going from a value of 100
				// takes 2 seconds.
				value = Mathf.Clamp(Mathf.MoveTowards(value, min, speed * Time.deltaTime), min, max);
				renderer.SetBlendShapeWeight(blendShapeIndex, value);
				return;
			}

			if (!enabled && value < max)
			{
				value = Mathf.Clamp(Mathf.MoveTowards(value, max, speed * Time.deltaTime), min, max);
				renderer.SetBlendShapeWeight(blendShapeIndex, value);
			}
		}
	}
}
