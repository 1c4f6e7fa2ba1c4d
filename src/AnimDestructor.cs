/*
 * Waits TimeLive seconds and then either destroys its object or hides the renderer and turns on
 * particle emission. With ShowFlare set, the timer is reset and this repeats every TimeLive
 * seconds. If no emitter is attached, the object is destroyed instead.
 */
using UnityEngine;


public class AnimDestructor : MonoBehaviour
{
    public bool ShowFlare=false;
    public float TimeLive = 1;
    /// <summary>
    /// Seconds gathered since the last expiry. Reset to zero on each expiry, so a flare object runs
    /// the expiry branch again after each further TimeLive.
    /// </summary>
    private float tim = 0;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        tim += Time.deltaTime;
        if (tim >= TimeLive)
        {
            tim = 0;
            if (ShowFlare)
            {
                // A flare object without an emitter cannot show the flare, so it is removed at
                // once, just as the non-flare case is.
                if (particleEmitter == null)
                {
                    Logger.LogWarning("Parcticle Emmiter not found!");
                    Destroy(gameObject);
                    return;
                }
                // The mesh is hidden but the object stays alive so the emitter keeps playing.
                renderer.enabled = false;
                particleEmitter.emit = true;
            }
            else
            {
                Destroy(gameObject);
            }

        }
    }
}
