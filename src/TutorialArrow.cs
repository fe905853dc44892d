/*
 * Draws an arrow between two objects with two line renderers: a shaft on this object and a head on
 * its first child. The arrow is recomputed every frame from the objects' current positions and
 * deactivates itself once its target is gone.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{

    LineRenderer arrowLine;
    LineRenderer arrowHead;

    [SerializeField]
    GameObject startObj;

    [SerializeField]
    GameObject targetObj;

    Vector3 startPos = new Vector3();
    Vector3 targetPos = new Vector3();

    // Use this for initialization
    void Start()
    {
        arrowLine = GetComponent<LineRenderer>();
        arrowHead = transform.GetChild(0).GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // A destroyed target compares equal to null under Unity's object equality, so this also
        // catches destroyed targets. Once inactive, Update stops, so the arrow stays hidden until
        // reactivated.
        if (targetObj == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            UpdateArrow();
        }
    }

    void UpdateArrow()
    {
        startPos = startObj.transform.position;
        targetPos = targetObj.transform.position;

        Vector3 dir = targetPos - startPos;

        // The head covers the last unit of the line: start (0,0,0) and target (5,0,0) give a shaft
        // ending at (4,0,0), with the head running from there to the target.
        Vector3 headStart = targetPos - dir.normalized; //1 metre offset

        arrowLine.SetPosition(0, startPos);
        arrowLine.SetPosition(1, headStart);

        arrowHead.SetPosition(0, headStart);
        arrowHead.SetPosition(1, targetPos);
    }

    public GameObject StartObj
    {
        get { return startObj; }
        set { startObj = value; }
    }

    public GameObject TargetObj
    {
        get { return targetObj; }
        set { targetObj = value; }
    }

}
