/*
 * Menu widget that shows and toggles one player's input between keyboard and controller. Start
 * finds the display image child and the persistent StoreData object, reads this player's entry,
 * and shows the matching sprite. ToggleControlConfig flips both the local field and the stored
 * entry, if a StoreData was found, so the choice survives scene loads. Sprite 0 shows the
 * controller, sprite 1 the keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using EvbeNia;

public class ChangeControlConfig : MonoBehaviour {
    [SerializeField] PlayerType player;
    [SerializeField] Sprite[] controlTypeSprites;
	private ControlType controlType;
	private Image controlTypeRenderer;
	private StoreData storeData;

	// Use this for initialization
	void Start () {
		if(transform.FindChild("ControlTypeDisplay")){
            controlTypeRenderer = transform.FindChild("ControlTypeDisplay").GetComponent<Image>();
		}else{
			Debug.LogWarning(name + " does not have a childed game object named ControlTypeDisplay. This display is needed to show which control type is selected.");
		}
		if(GameObject.FindWithTag("StoreData") != null && GameObject.FindWithTag("StoreData").GetComponent<StoreData>()){
			storeData = GameObject.FindWithTag("StoreData").GetComponent<StoreData>();
		}else{
			Debug.LogWarning("StoreData component not found.");
		}
		if(GameObject.Find("StoreData") != null){
			// The PlayerType value is cast to int to index this player's entry in the four-entry
			// list.
			controlType = storeData.ControlConfigs[(int)this.player];
		}else{
			// With no object named StoreData, the display falls back to keyboard.
			controlType = ControlType.Keyboard;
		}
		switch(this.controlType){
			case ControlType.Controller:
				controlTypeRenderer.sprite = controlTypeSprites[0];
			break;
			case ControlType.Keyboard:
				controlTypeRenderer.sprite = controlTypeSprites[1];
			break;
			default:
			break;
		}
	}

	public void ToggleControlConfig(){
		switch(this.controlType){
			case ControlType.Controller:
				controlType = ControlType.Keyboard;
				// Writing to the shared list is what carries the choice into later scenes.
				if(storeData != null)
					storeData.ControlConfigs[(int)this.player] = ControlType.Keyboard;
				controlTypeRenderer.sprite = controlTypeSprites[1];
			break;
			case ControlType.Keyboard:
				controlType = ControlType.Controller;
				if(storeData != null)
					storeData.ControlConfigs[(int)this.player] = ControlType.Controller;
				controlTypeRenderer.sprite = controlTypeSprites[0];
			break;
			default:
			break;
		}
	}
}
