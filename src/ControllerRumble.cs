/*
 * Static front to XInput gamepad vibration. Rumble starts a coroutine on the last instance to run
 * Awake; it sets both motors, waits the duration, then sets them to zero. The inspector flag is
 * copied to a static in Awake, and that static gates every call.
 */
using UnityEngine;
using System.Collections;
using EvbeNia;
using XInputDotNetPure;

public class ControllerRumble : MonoBehaviour {

    public static ControllerRumble instance;
	public static bool _rumbleActivated;
	public bool rumbleActivated = true;

	// Use this for initialization
	void Awake () 
    {
        instance = this;
		_rumbleActivated = rumbleActivated;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/* Make sure the leftMotor and RightMotor range between 0 and 1
	 * float leftMotor: left motor
	 * float rightMotor: right motor
	 * float duration: duration of the total rumble in seconds
	 */
	public static void Rumble(int playerIndex, float leftMotor, float rightMotor, float duration)
    {
        if (_rumbleActivated)
        {
            // Calls are not merged. Each runs its own coroutine, and whichever wait ends first
            // zeroes that pad's motors.
            instance.StartCoroutine(instance.StartRumble(playerIndex, leftMotor, rightMotor, duration));
        }
	}

	IEnumerator StartRumble(int playerIndex, float leftMotor, float rightMotor, float duration) 
    {
        // The index is cast to XInput's PlayerIndex, so 0 to 3 select pads one to four.
        GamePad.SetVibration((PlayerIndex)playerIndex, leftMotor, rightMotor);

		yield return new WaitForSeconds(duration);

        GamePad.SetVibration((PlayerIndex)playerIndex, 0.0f, 0.0f);
    }
}
