/*
 * Moves the four ritual bases around a loop of four nodes taken from their starting positions.
 * Each base heads for the node in pathState and moves on to the next one when within 0.5 units.
 * The index wraps from 3 back to 0.
 */
using UnityEngine;

public class BaseRotation : MonoBehaviour {

	GameObject[] ritualBases = new GameObject[4];
	Vector3[] nodes = new Vector3[4];
	int[] pathState = new int[4];
	Vector3[] distances = new Vector3[4];

	// Use this for initialization
	void Start () {
	
		ritualBases[0] = GameObject.Find("RitualBase_1");
		ritualBases[1] = GameObject.Find("RitualBase_2");
		// Bases 3 and 4 are stored swapped, and that order fixes the loop order of the nodes.
		ritualBases[2] = GameObject.Find("RitualBase_4");
		ritualBases[3] = GameObject.Find("RitualBase_3");

		for(int i = 0; i < 4; i++)
		{
			if(i < 3)
			{
				// Base i starts out heading for node i+1, and the last base for node 0.
				pathState[i] = i + 1;
			}
			else
			{
				pathState[i] = 0;
			}
			nodes[i] = ritualBases[i].transform.position;
			}
	
		for(int i = 0; i < 4; i++)
		{
			// The per-frame step is one sixtieth of the vector from the base to the node it heads for.
			distances[i] = (nodes[pathState[i]] - ritualBases[i].transform.position) / 60;
		}

	}
	
	// Update is called once per frame
	void Update () {
	
		for(int i = 0; i < 4; i++)
		{
			ritualBases[i].transform.Translate(distances[i]);
			if((nodes[pathState[i]] - ritualBases[i].transform.position).magnitude < 0.5f)
			{
				if(pathState[i] < 3)
				{
					pathState[i]++;
				}
				else
				{
					pathState[i] = 0;
				}
				distances[i] = (nodes[pathState[i]] - ritualBases[i].transform.position) / 60;
			}
		}
	}
}
