/*
 * Emits particles only while the parent PentagrabPlayer is in the Dashing state. The rate authored
 * on the particle system is stored at Start, emission is zeroed and the system is left playing.
 * Each frame Update then restores the stored rate or sets zero.
 */
using UnityEngine;
using EvbeNia;

public class DashCloud2 : MonoBehaviour {

    PlayerID id;
    ParticleSystem pSystem;

    float emissionRate = 200;

    void Start()
    {
        id = GetComponentInParent<PentagrabPlayer>().PlayerID;

        pSystem = GetComponent<ParticleSystem>();

        emissionRate = pSystem.emissionRate;


        ParticleSystem.EmissionModule em = pSystem.emission;
        em.rate = new ParticleSystem.MinMaxCurve(0);
        pSystem.Play();
    }

    void Update()
    {
        HandleEmission();
    }

    void HandleEmission()
    {
        ParticleSystem.EmissionModule em = pSystem.emission;

        if (Dashing())
        {
            // Changing the rate instead of stopping the system lets particles already emitted live
            // out their lifetime.
            em.rate = new ParticleSystem.MinMaxCurve(emissionRate);
        }
        else
        {
            em.rate = new ParticleSystem.MinMaxCurve(0);
        }



    }

    bool Dashing()
    {
        return id.State == PlayerState.Dashing;
        

    }
}
