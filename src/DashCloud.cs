/*
 * Shows a dash trail only while the owning player dashes. Start stores the emission rate authored
 * on the particle system, sets the rate to zero and keeps the system playing. Every frame after
 * that, the rate is set to the stored value or to zero from the player's state. A PentagrabPlayer
 * must sit on a parent object.
 */
using UnityEngine;
using EvbeNia;

public class DashCloud : MonoBehaviour {

    PlayerID id;
    ParticleSystem pSystem;

    float emissionRate = 200;

    void Start()
    {
        id = GetComponentInParent<PentagrabPlayer>().PlayerID;

        pSystem = GetComponent<ParticleSystem>();

        // The field's default of 200 is replaced here by the rate set on the particle system.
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
