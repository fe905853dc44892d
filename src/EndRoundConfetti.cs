/*
 * Plays every child particle system at round end. First it swaps a shared material's texture for
 * the one matching the winning player index.
 */
using UnityEngine;

public class EndRoundConfetti : MonoBehaviour {

    ParticleSystem[] pSystems;
    [SerializeField]
    Material fireMat;
    [SerializeField]
    Texture2D[] fireTextures;

	// Use this for initialization
	void Start () {
        pSystems = GetComponentsInChildren<ParticleSystem>();
        
    }

    public void FireConfetti(int winnerIndex)
    {
        // The swap is skipped when no material or no textures are assigned; otherwise winnerIndex
        // must be within fireTextures.
        if (fireMat != null && fireTextures.Length > 0)
        {
            fireMat.mainTexture = fireTextures[winnerIndex];
        }
      

        foreach (ParticleSystem pSystem in pSystems)
        {
            pSystem.Play();
        }
    }

}
