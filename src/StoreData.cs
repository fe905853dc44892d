/*
 * Keeps each player's control type in a list that survives scene loads. A static flag lets the
 * first instance persist, and every Awake fills the list with Controller for four players.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using EvbeNia;

public class StoreData : MonoBehaviour {

    private static bool instantiated;
    private static int playerQuantity = 4;
    private List<ControlType> controlConfigs;
    public List<ControlType> ControlConfigs {
        get {
            return controlConfigs;
        }
        set {
            controlConfigs = value;
        }
    }

	void Awake(){
		if(instantiated){
			// Destroy takes effect at the end of the frame, so the lines below still run for this
			// duplicate.
			Destroy(this.gameObject);
		}else{
			instantiated = true;
		}
		DontDestroyOnLoad(this.gameObject);
		controlConfigs = Enumerable.Repeat(ControlType.Controller, playerQuantity).ToList();
	}
	// Use this for initialization
	void Start () {
	
	}
}
