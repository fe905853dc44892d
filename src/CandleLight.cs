/*
 * Makes a child light flicker by moving its intensity and range with a ping-pong wave. Each candle
 * gets its own random rate in Start.
 */
using System;
using UnityEngine;

public class CandleLight : MonoBehaviour {

    // ------------ Variables ------------ //

    public float intensity = 4f;
    private float maxRange;
    private float speed;

    private Light light;

    // ------------ Core Methods ------------ //

    void Start () {
        light = transform.GetComponentInChildren<Light>();
        speed = UnityEngine.Random.Range(.5f, 1f) * intensity;
        maxRange = intensity / 4;
    }
	
	void Update () {
        // Lerp clamps its factor to 1, and speed is at least half of intensity. With the default 4
        // (speed 2 to 4), both values jump straight to the wave each frame: intensity runs 4 to 5
        // and range runs 4 to 5.
        light.intensity = Mathf.Lerp(light.intensity, Mathf.PingPong(Time.time * speed, maxRange) + intensity, speed);
        light.range = Mathf.Lerp(light.range, Mathf.PingPong(Time.time * speed, maxRange) + 4, speed);
    }
}
