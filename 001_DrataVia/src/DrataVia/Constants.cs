/*
 * Shared property keys, gun identifiers, shot timing and cached Unity hash IDs. Both delay methods
 * draw a new random float on each call: 0.1 to 0.2 for main guns and 0.2 to 0.5 for support guns.
 * The IDs are computed once, when the class is first used.
 */
using UnityEngine;

namespace DrataVia
{
    public static class Constants
    {
        public const string Prop_Profile = "Profile";
        public const string Prop_Ship = "ship";
        public const string Prop_Level = "level";
        public const string Prop_MainPremium = "main_prem";
        public const string Prop_SupportPremium = "sup_prem";
        public const string Prop_ShipFlag = "ship_flag";
        public const string Prop_ShipSails = "ship_sails";

        public const string GunsMainNormal = "ft36";
        public const string GunsMainPremium = "ft42";
        public const string GunsSupportNormal = "ft8";
        public const string GunsSupportPremium = "ft14";

        public const int MinShootDistance = 5;

        public const float SquadShootDelay = 0;

        private const float GunShootDelayMin = 0.1f;
        private const float GunShootDelayMax = 0.2f;

        private const float SupportGunShootDelayMin = 0.2f;
        private const float SupportGunShootDelayMax = 0.5f;

        public static float GetGunShootDelay()
        {
            // UnityEngine.Random.Range with float arguments can return either bound.
            return  UnityEngine.Random.Range(GunShootDelayMin, GunShootDelayMax);
        }
        public static float SupportGetGunShootDelay()
        {
            return UnityEngine.Random.Range(SupportGunShootDelayMin, SupportGunShootDelayMax);
        }

        public static readonly int Shader_Color = Shader.PropertyToID("_Color");
        public static readonly int Shader_MainTex = Shader.PropertyToID("_MainTex");
        public static readonly int Shader_Cutoff = Shader.PropertyToID("_Cutoff");

        public static readonly int Anim_Play = Animator.StringToHash("Play");
    }
}
