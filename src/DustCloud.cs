/*
 * Kicks up dust behind a walking player. Emission runs at the particle system's authored rate only
 * while the player has movement input and is neither stunned nor dashing. The dust is drawn one
 * sorting order below the assigned body sprite, so it appears behind the body. Both checks repeat
 * every frame and follow the player's state and sprite order as they change.
 */
using UnityEngine;
using EvbeNia;

public class DustCloud : MonoBehaviour {

    PlayerID id;
    ParticleSystem pSystem;

    [SerializeField]
    SpriteRenderer bodySprite;

    float emissionRate = 25;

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
        HandleLayerSorting();
    }

    void HandleLayerSorting()
    {
        // Example: a body at order 5 puts the dust at order 4.
        int bodySortingLayer = bodySprite.sortingOrder - 1;
        pSystem.GetComponent<Renderer>().sortingOrder = bodySortingLayer;
    }

    void HandleEmission()
    {
        ParticleSystem.EmissionModule em = pSystem.emission;

        if (Moving())
        {
            // While dashing, no dust is emitted even with input held.
            if (id.State == PlayerState.Dashing)
            {
                em.rate = new ParticleSystem.MinMaxCurve(0);
            }
            else
            {
                em.rate = new ParticleSystem.MinMaxCurve(emissionRate);
            }
        }
        else
        {
            em.rate = new ParticleSystem.MinMaxCurve(0);
        }
        

    }

    bool Moving()
    {
        bool moving = false;
        // Any nonzero axis counts as moving, however small; a stunned player never counts as
        // moving.
        if(id.MovementAxes == Vector2.zero || id.State == PlayerState.Stunned)
        {
            moving = false;
        }
        else
        {
            moving = true;
        }

        return moving;
    }
}
