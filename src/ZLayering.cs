/*
 * Sorts sprites by height on screen: each frame every tracked renderer's order becomes its
 * starting order minus floor(y × 100). Lower objects therefore draw in front of higher ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZLayering : MonoBehaviour
{
    [SerializeField]
    bool manuallyChooseY = false;

    [SerializeField]
    bool useParentY = false;

    [SerializeField]
    List<SpriteRenderer> renderers = new List<SpriteRenderer>();

    List<int> originalSortingOrders = new List<int>();

    public List<SpriteRenderer> Renderers { get => renderers; set => renderers = value; }
    public List<int> OriginalSortingOrders { get => originalSortingOrders; set => originalSortingOrders = value; }

    static int offset = 10;

    void Start()
    {
        // This list includes this object's own renderer; it has a ZLayering and is removed below,
        // then added back.
        renderers = GetComponentsInChildren<SpriteRenderer>().ToList();

        for (int i = 0; i < renderers.Count; i++)
        {
            // Children that carry their own ZLayering sort themselves, so they are dropped from
            // this list.
            if (renderers[i].gameObject.GetComponent<ZLayering>() != null)
            {
                renderers.Remove(renderers[i]);
                i--;
            }
        }

        if (GetComponent<SpriteRenderer>() != null)
        {
            renderers.Add(GetComponent<SpriteRenderer>());
        }

        // originalSortingOrders must stay index-aligned with renderers, so renderers must not be
        // reordered after Start.
        foreach (var render in renderers)
        {
            originalSortingOrders.Add(render.sortingOrder);
        }
    }

    // Update is called once per frame
    void Update()
    {
        float height;

        // By default the parent's height is used whenever a parent exists.
        if (transform.parent == null)
        {
            height = transform.position.y;
        }
        else
        {
            height = transform.parent.transform.position.y;          
        }

        if (manuallyChooseY)
        {
            // useParentY needs a parent; with no parent, transform.parent is null here.
            if (useParentY)
            {
                height = transform.parent.transform.position.y;
            }
            else
            {
                height = transform.position.y;
            }
        }

        // Each 0.01 unit of height is one sorting step. For example, y = 1.234 becomes 123, so the
        // order is the original order minus 123; y = -2.345 floors to -235, giving the original
        // order plus 235.
        height *= 100;
        height = Mathf.Floor(height);


        for (int i = 0; i < renderers.Count; i++)
        {
            if (renderers[i] != null)
                renderers[i].sortingOrder = originalSortingOrders[i] - (int)height;
        }
    }
}
