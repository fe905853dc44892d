/*
 * Swaps the sprite shown by a SpriteRenderer or a UI Image, chosen by index from an inspector
 * list. Start shows the first sprite on a SpriteRenderer when there is one, otherwise it caches
 * the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapper : MonoBehaviour
{

    [SerializeField]
    public Sprite[] sprites;
    public SpriteRenderer spriteRenderer;
    public Image image;

    void Start()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = sprites[0];
        }
        else
        {
            image = GetComponent<Image>();
        }
    }

    public void SetSprite(int index)
    {
        // Only works on objects that have a SpriteRenderer.
        spriteRenderer.sprite = sprites[index];
    }

    public void SetImage(int index)
    {
        // The Image is fetched again on every call, so this works even before Start has run.
        image = GetComponent<Image>();
        image.sprite = sprites[index];
    }
}
