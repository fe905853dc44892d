/*
 * Holds a 16:9 target ratio and a table of 16:9-class screen sizes from 1024×576 up to 2560×1440,
 * stored as PentagrabResolution values; the class has no methods.
 */
using UnityEngine;
using EvbeNia;

public class FixResolution : MonoBehaviour {
	float desiredRatio = 16f / 9f;
	PentagrabResolution[] viableResolutions = 
	{
		new PentagrabResolution(1024,576),
		new PentagrabResolution(1152,648),
		new PentagrabResolution(1280,720),
		new PentagrabResolution(1366,768),
		new PentagrabResolution(1600,900),
		new PentagrabResolution(1920,1080),
		new PentagrabResolution(2560,1440)
	};
}
