/*
 * Turns a TrailRenderer off while any disabler in the list is active. Each Disabler counts as
 * active while its nullable timer is set. A Reset disabler sets it to the trail's time on its
 * Start event and lets Update count it down. A Toggle disabler holds it at 0 from its Start event
 * until its End event. Event messages go to every disabler, and Update recomputes the trail's
 * enabled flag each frame.
 */
using System.Collections.Generic;
using System.Linq;
using FenvaVel.Unity;
using Squid;
using UnityEngine;
using Debug = FenvaVel.Debug;

[RequireComponent(typeof(TrailRenderer))]
public class TrailRendererDisabler : MonoBehaviour
{
    public enum DisableType
    {
        Reset,
        Toggle
    }

    [SerializeField]
    public List<Disabler> Disablers = new List<Disabler>();

    [System.Serializable]
    public class Disabler
    {
        public DisableType Type;
        public string Start = string.Empty;
        public string End = string.Empty;

        private float? timer = null;
        /// <summary>
        /// Null means inactive; 0 still counts as active, which is how Toggle marks itself on
        /// without counting down.
        /// </summary>
        public bool Active { get { return this.timer != null; } }

        public void Update(float deltaTime)
        {
            if(this.timer != null)
            {
                switch(this.Type)
                {
                    case DisableType.Reset:
                        if(this.timer != null)
                        {
                            this.timer -= deltaTime;
                            // Example: a trail time of 0.5 keeps the trail off for half a second
                            // after the Start event.
                            if(this.timer <= 0)
                                this.timer = null;
                        }
                        break;

                    case DisableType.Toggle:
                        break;
                    default:
                        break;
                }
            }
        }

        public void Event(TrailRenderer trailRenderer, string eventName)
        {
            if(trailRenderer != null )
            {

                switch(this.Type)
                {
                    case DisableType.Reset:
                        if(eventName == this.Start)
                            this.timer = trailRenderer.time;
                        break;

                    case DisableType.Toggle:
                        if(eventName == this.Start)
                            this.timer = 0;
                        else if(eventName == this.End && this.timer != null)
                            this.timer = null;
                        break;
                }
            }
            else
            {
                Debug.Warning("Null TrailRenderer sent to Disabler.Event!");
            }
        }
            
    }

    private TrailRenderer trailRenderer = null;
    private float? disableTimer = null;

    void Awake()
    {
        this.trailRenderer = GameObjUtil.GetComponent<TrailRenderer>(this);
    }

    void Update()
    {
        this.Disablers.ForEach((d) => { d.Update(Time.deltaTime); });

        if(this.trailRenderer != null)
            this.trailRenderer.enabled = this.Disablers.Count( d => d.Active) <= 0;

        if(this.disableTimer != null)
        {
            this.disableTimer -= Time.deltaTime;
            if(this.disableTimer <= 0)
            {
                this.disableTimer = null;

                if(this.trailRenderer != null)
                    this.trailRenderer.enabled = true;
            }
        }

    }
        
    void Event(string eventName)
    {
        foreach(Disabler d in this.Disablers)
        {
            d.Event(this.trailRenderer, eventName);
        }
    }
}
