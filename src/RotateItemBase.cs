/*
 * Moves every child spawn zone around an ellipse that is centred on this object and set in its
 * local space. The zones are spaced evenly in phase and turn together while rotateBases is set.
 * Only children present at Start are captured, so zones added later are not moved.
 */
using UnityEngine;

public class RotateItemBase : MonoBehaviour
{
    public bool rotateBases;

    [SerializeField]
    private float xRadius = 1;
    [SerializeField]
    private float yRadius = 1;
    [SerializeField]
    private float rotationSpeed = 1.0f;
    private Transform[] spawnZones;
    /// <summary>
    /// Stored as a float so that dividing by it gives a fractional angle step.
    /// </summary>
    private float spawnZonesCount;

    void Start()
    {
        spawnZones = new Transform[transform.childCount];

        for(int i = 0; i < transform.childCount; ++i)
        {
            spawnZones[i] = transform.GetChild(i);            
        }

        spawnZonesCount = spawnZones.Length;
    }

    void Update()
    {
        if (rotateBases)
        {
            for (int i = 0; i < spawnZones.Length; ++i)
            {
                // Zone i lags by i/count of a full turn. With 4 zones the steps are about 1.57
                // rad. At time 0, zone 0 sits at (0, yRadius).
                spawnZones[i].position = transform.TransformPoint(new Vector3(
                                                                    Mathf.Sin(Time.time * rotationSpeed - i * (6.28f / spawnZonesCount)) * xRadius,
                                                                    Mathf.Cos(Time.time * rotationSpeed - i * (6.28f / spawnZonesCount)) * yRadius,
                                                                    0));
            }
        }
    }
}
