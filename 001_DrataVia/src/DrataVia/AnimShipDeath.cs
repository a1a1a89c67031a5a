/*
 * Plays a pooled ship-death sequence. Init places the object, reparents the ship's view under an
 * animated anchor, spawns a death effect, raises AnimationStart and plays the animation, which
 * despawns the object when it ends. For the local player's ship it also schedules a sink timeout
 * that raises AnimationEnd and, after half a second, hands control to the observe camera. The
 * inited flag makes these delayed callbacks do nothing once the object has despawned. OnDespawn
 * undoes Init: it resets the anchor, releases the effect and returns the view, disabled, to its
 * ship.
 */
using System;
using UnityEngine;

namespace DrataVia
{
    public class AnimShipDeath : BaseObj
    {
        public static EventHandler AnimationStart;
        public static EventHandler AnimationEnd;
        
        [SerializeField] private Animation anim;
        [SerializeField] private Transform anchor;
        [SerializeField] private float sinkTime = 20;
        
        private bool inited;
        private Ship ship;
        private BaseEffect effect;

        protected override void OnSpawn()
        {       
            anim.Stop();
            inited = false;
        }

        void OnMatchClosing(object sender, EventArgs e)
        {
            Deinit();
        }

        public AnimShipDeath Init(Vector3 pos, Quaternion rot, Ship _ship)
        {
            transform.SetPositionAndRotation(pos, rot);
            ship = _ship;
            
            // Passing true keeps the view's world pose, so it starts exactly where the ship was
            // and then follows the anchor's animation.
            ship.View.transform.SetParent(anchor, true);
            ship.View.SetSinking();

            effect = App.ViewData.Effects.SpawnShipDeath(transform.position, transform.forward, ship.View.deathCategory);
            
            AnimationStart.SafeRaise(this, EventArgs.Empty);
            StartCoroutine(anim.PlayEnd(OnAnimEnd));
            if (ship.IsMine) 
            {
                Boot.WaitTime(sinkTime, OnSinkTimeout);    
               
                Boot.WaitTime(0.5f, () => 
                {
                    if (inited) 
                    {
                        App.ObserveCamera.Init(
                            Boot.UnityCamera.transform.position, 
                            Boot.UnityCamera.transform.rotation
                        );    
                        App.MenuCamera.Deinit();
                    }
                });
            }

            // Set last, so the half-second callback sees true unless Deinit ran in the meantime.
            inited = true;
            return this;
        }
        
        void OnSinkTimeout()
        {
            if (!inited) return;
            AnimationEnd.SafeRaise(this, EventArgs.Empty);
            // Clearing the static event drops every subscriber, so listeners must subscribe again
            // before the next death.
            AnimationEnd = null;
        }
        
        void OnAnimEnd()
        {
            Deinit();
        }

        public AnimShipDeath Deinit() 
        {
            if (inited) 
            {
                Despawn();
            }

            // Returning null lets callers clear their reference in one step, as in effect =
            // effect.Deinit().
            return null;
        }
        
        protected override void OnDespawn()
        {
            inited = false;
            StopAllCoroutines();
            
            anim.Stop();
            
            // The animation moves the anchor, so it is reset for the next pooled use.
            anchor.localPosition = Vector3.zero;
            anchor.localRotation = Quaternion.identity;
            anchor.localScale = Vector3.one;

            if (effect != null) 
            {
                effect = effect.Deinit();
            }

            if (ship != null)
            {
                if (ship.View != null)
                {
                    ship.View.transform.SetParent(ship.transform, true);
                    ship.View.Disable();    
                } 
                
                ship = null;
            }
        }
    }
}
