/*
 * Makes a button pulse in size while it is hovered or selected, and restores its normal size when
 * hover or selection ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonPulsate : MonoBehaviour, IPointerEnterHandler,  ISelectHandler, IDeselectHandler, IPointerExitHandler
{
    /// <summary>
    /// The current scale target, which flips between the lower and upper bounds.
    /// </summary>
    private Vector3 pulseScale;

    private bool buttonSelected;

    private float minScaleBounds = 1;
    private float maxScaleBounds = 1.25f;

    private float minHang = .1f;
    private float maxHang = .045f;

    private float pulseSpeed = 2.5f;

	// Use this for initialization
	void Start () {
        pulseScale = new Vector3(maxScaleBounds, maxScaleBounds, maxScaleBounds);
	
	}
	
	// Update is called once per frame
	void Update () {

        if(buttonSelected)
        {
            // The blend factor is sin(fixedDeltaTime × 2.5), about 0.05 at Unity's default 0.02
            // fixed step. The scale therefore closes roughly 5% of the gap each frame.
            transform.localScale = Vector3.Slerp(transform.localScale, pulseScale, Mathf.Sin(Time.fixedDeltaTime * pulseSpeed));

            // Switches target before a bound is reached. Heading toward 1.25 it turns back within
            // 0.045 (above 1.205); heading toward 1 it turns back within 0.1 (below 1.1). The
            // pulse therefore runs from about 1.1 to 1.205.
            if (maxScaleBounds - transform.localScale.x < maxHang)
                pulseScale = new Vector3(minScaleBounds, minScaleBounds, minScaleBounds);

            else if (transform.localScale.x - minScaleBounds < minHang)
                pulseScale = new Vector3(maxScaleBounds, maxScaleBounds, maxScaleBounds);

         }
	
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
        buttonSelected = true;
    }

    public void OnSelect(BaseEventData eventData)
    {
        buttonSelected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        buttonSelected = false;
        transform.localScale = Vector3.one;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        buttonSelected = false;
        transform.localScale = Vector3.one;
    }
}
