/*
 * Makes a static, fading copy of a sprite-based object. Each given renderer's sprite, colour and
 * sorting are copied onto a child of a new "AfterImage" object, placed at the source's position
 * and rotation. An AfterImageScript added to that object fades the copy and destroys it.
 */
using UnityEngine;

namespace EvbeNia.Utilities
{
    static class AfterImage
    {
        /// <summary>
        /// Creates an after image trail effect on any game object.
        /// Use this method inside of individual movement functions on game object.
        /// </summary>
        public static void CreateAfterImage(GameObject gameObj, SpriteRenderer[] spriteRenderers, float fadeSpeed, bool normalizeScale)
        {
            GameObject data = new GameObject("AfterImage");

            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                // Create Prefab Sprites, Copy from each sprite of the summoner
                GameObject newSprite = new GameObject("RendererObject");

                // Each child keeps its renderer's place in the source's own space, so the copy
                // matches the character once the root takes the source's position, rotation and
                // scale.
                newSprite.transform.parent = data.transform;
                newSprite.transform.localPosition = gameObj.transform.InverseTransformPoint(spriteRenderers[i].transform.position);

                newSprite.AddComponent<SpriteRenderer>();
                SpriteRenderer spriteRenderer = newSprite.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = spriteRenderers[i].sprite;
                spriteRenderer.color = spriteRenderers[i].color;
                spriteRenderer.sortingLayerID = spriteRenderers[i].sortingLayerID;
                spriteRenderer.sortingOrder = spriteRenderers[i].sortingOrder;
            }
            data.transform.position = gameObj.transform.position;
            data.transform.rotation = gameObj.transform.rotation;

            // Normalising keeps only the horizontal facing: a source scaled (-3, 2, 1) gives (-1,
            // 1, 1).
            if (normalizeScale)
            {
                Vector3 newScale = Vector3.one;

                newScale.x *= Mathf.Sign(gameObj.transform.localScale.x);

                data.transform.localScale = newScale;
            }
            else
                data.transform.localScale = gameObj.transform.localScale;

            data.AddComponent<AfterImageScript>();

            // Set right after the component is added, so AfterImageScript uses it from its first
            // Update.
            data.GetComponent<AfterImageScript>().FadeSpeed = fadeSpeed;
        }
    }
}
