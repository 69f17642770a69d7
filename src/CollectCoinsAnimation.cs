/*
 * Plays a coin particle burst at a requested position and flies the coins toward this object. A
 * global event calls StartAnimation, Update pulls live particles in every frame and removes the
 * ones that have arrived, and a coroutine ends emission after 1.2 seconds and then runs the
 * callback.
 */
using System.Collections;
using UnityEngine;

public class CollectCoinsAnimation : MonoBehaviour
{
    public ParticleSystem MoveCoinsParticleSystem;

    ParticleSystem.Particle[] particles;
    int ParticlesNumber ;
    Vector3 position;
    System.Action callback;

    private void Awake()
    {
        GlobalEventManager.AddListener<Vector3, System.Action>(GlobalEvent.START_COINS_ANIMATION, StartAnimation);
        MoveCoinsParticleSystem.Stop();
        // The buffer is sized to the maximum particle count and reused, so GetParticles can fill
        // it every frame without allocating.
        particles = new ParticleSystem.Particle[ MoveCoinsParticleSystem.main.maxParticles ];
    }

    private void OnDestroy()
    {
        GlobalEventManager.RemoveListener<Vector3, System.Action>(GlobalEvent.START_COINS_ANIMATION, StartAnimation);

    }

    void Update()
    {
        ParticlesNumber = MoveCoinsParticleSystem.GetParticles(particles);
        // Each frame a particle covers deltaTime*2 of its remaining gap, about 3% at 60 fps, so it
        // slows as it closes in.
        for (int i = 0; i < ParticlesNumber; i++)
        {
            //Destination of particle is 'CollectCoinsAnimation' gameObject position
            particles[i].position = Vector3.Lerp(particles[i].position, transform.position, Time.deltaTime*2.0f);
            if (particles[i].position.y >= transform.position.y - 0.35f)
            {
                if (particles[i].position.x >= transform.position.x - 0.25f)
                {
                    particles[i].remainingLifetime = 0;

                }
            }
        }
            MoveCoinsParticleSystem.SetParticles(particles, ParticlesNumber);
        }
        
        


    public void StartAnimation(Vector3 position, System.Action callback)
    {
        this.callback = callback;
        MoveCoinsParticleSystem.transform.position = new Vector3( position.x, position.y,1.0f);
        MoveCoinsParticleSystem.Play();

        GlobalEventManager.Broadcast(GlobalEvent.PLAY_COLLECT_COINS_SOUND);
        StartCoroutine(StopAnimation());
    }
    IEnumerator StopAnimation()
    {
        yield return new WaitForSeconds(1.2f);
        // Stop ends emission only, so coins already in flight keep moving after the callback.
        MoveCoinsParticleSystem.Stop();
        if (callback != null) {
            callback();
        }
    }
}
