/*
 * Manages battle indicator widgets. OnSpawn prepares the ship image, ship text and hit-damage
 * types through Boot.PreSpawn, and OnDespawn releases those same three types through Boot.UnSpawn.
 * Each Spawn method gets one instance from Boot, parented under its own container transform, so
 * each kind stays grouped.
 */
using UnityEngine;

namespace DrataVia
{
    public class UIIndicators : BaseUI
    {
        [SerializeField] private Transform shipsImages;
        [SerializeField] private Transform shipsTexts;
        [SerializeField] private Transform hitDamage;
        
        protected override void OnSpawn()
        {
            Boot.PreSpawn<UIShipIndicatorImages>();
            Boot.PreSpawn<UIShipIndicatorTexts>();
            Boot.PreSpawn<UIDamageHitText>();
        }

        protected override void OnDespawn()
        {
            Boot.UnSpawn<UIShipIndicatorImages>();
            Boot.UnSpawn<UIShipIndicatorTexts>();
            Boot.UnSpawn<UIDamageHitText>();
        }

        public UIShipIndicatorImages SpawnShipImages()
        {
            return Boot.Spawn<UIShipIndicatorImages>(shipsImages);
        }

        public UIShipIndicatorTexts SpawnShipTexts()
        {
            return Boot.Spawn<UIShipIndicatorTexts>(shipsTexts);
        }

        public UIDamageHitText SpawnHitDamage()
        {
            return Boot.Spawn<UIDamageHitText>(hitDamage);
        }
    }
}
