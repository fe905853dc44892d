/*
 * Fades every sprite under this object together and destroys the object once they are fully
 * transparent.
 */
using UnityEngine;
using System.Collections.Generic;

public class AfterImageScript : MonoBehaviour 
{

    #region  Variables
    private List<GameObject> _afterImagesList;

    private float fadeSpeed = 6;

    private Color alphaReduction;

    private SpriteRenderer[] spriteRenderers;
    #endregion

    #region Core Methods

    void Start()
    {
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
    }

    void Update()
	{
        // The first renderer's colour drives the fade and is written to all renderers, so they all
        // take its colour. At least one child renderer is required.
        alphaReduction = spriteRenderers[0].color;

        if (spriteRenderers[0].color.a > 0)
        {
            // At a fade speed of 6, alpha drops from 1 to 0 in about a sixth of a second.
            alphaReduction.a -= fadeSpeed * Time.deltaTime;

            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].color = alphaReduction;
            }
        }
        else
            Destroy (gameObject);
	}
    #endregion

    #region Accessors

    public float FadeSpeed
    {
        get
        {
            return fadeSpeed;
        }
        set
        {
            fadeSpeed = value;
        }
    }
    #endregion ------------------------------
}
