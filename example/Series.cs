// The score chart at the end of a round series.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
	static void ScoreChart()
	{
		Camera(false);
		var canvas = UI("Canvas", null);
		Add<Canvas>(canvas);
		var chart = UI("ScoreChart", canvas);
		for (int i = 0; i < 4; i++)
		{
			var column = (RectTransform)UI("Column" + (i + 1), chart, -300 + 200 * i, 0).transform;
			column.sizeDelta = new Vector2(100, 400);
			Add<Text>(UI("Label", column.gameObject, 0, -230));
			var bar = (RectTransform)UI("Bar", column.gameObject).transform;
			bar.anchorMin = Vector2.zero;
			bar.anchorMax = new Vector2(1, 1);
			bar.sizeDelta = Vector2.zero;
			bar.offsetMax = new Vector2(0, -360);
			Add<Image>(bar.gameObject, "color", PlayerColours[i]);
			var cap = (RectTransform)UI("Cap", bar.gameObject).transform;
			cap.sizeDelta = new Vector2(100, 20);
		}
		var winner = UI("WinnerDisc", canvas, 0, 300);
		Add<Image>(winner);
		Add<SpriteSwapper>(winner, "sprites", Sprites("DISC_Green", "DISC_Red", "DISC_Blue", "DISC_Purple"));
		Add<Image>(UI("GrayDisc", canvas, 0, 300), "material", new Material { name = "Dissolve" });
		var menu = UI("Menu_button", canvas, 0, -400);
		Add<Image>(menu);
		Add<ButtonPulsate>(menu);
		var button = Add<Button>(menu);
		Add<BackToMenu>(menu);
		Add<ScoreChart>(chart.gameObject, "drumRollAud", "event:/UI/DrumRoll", "victoryAud", "event:/UI/Victory", "menuButton", button);
	}
}
