/*
 * Floating score text that is tinted by player, drifts up popUpHeight units over lifeTime, and
 * fades out during its last fadeAfter fraction. It destroys itself when the time runs out.
 * Initialize must be called before the first Update, since Update uses text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp : MonoBehaviour {

	float timer;

	Text text;
	[SerializeField] Color[] colors = new Color[4];

	[SerializeField] float lifeTime = 2;
	[SerializeField] float fadeAfter = 0.33f;
	[SerializeField] float popUpHeight = 10;

	//playerType: de Player ID number die de scoreverschillen triggerde
	public void Initialize (int playerType, string popUptext)
	{
		timer = lifeTime;
		text = GetComponent<Text>();
		text.color = colors[playerType];
		text.text = popUptext;
	}
	
	// Update is called once per frame
	void Update () {
		transform.Translate(new Vector3(0, (popUpHeight / lifeTime) * Time.deltaTime, 0));
		if(timer <= lifeTime*fadeAfter)
		{
			Color fade = text.color;
			// With the defaults, fading starts at 0.66 s left and alpha drops by about 1.5 per
			// second, reaching zero as the timer ends.
			fade.a -= (1 / (lifeTime * fadeAfter))*Time.deltaTime;
			text.color = fade;
		}
		if(timer <= 0)
		{
			Destroy(this.gameObject);
		}
		timer -= Time.deltaTime;
	}
}
