/*
 * Describes one player: colour, character, number, score and state, plus how that player's input
 * is read. The constructor binds a keyboard player to the scheme of the most recently claimed
 * keyboard spot and takes a first gamepad snapshot. Callers keep GpState and PreviousGpState
 * current, and MovementAxes and the abilities read them. Unity serializes only colour, name and
 * number.
 */
using UnityEngine;
using XInputDotNetPure;

namespace EvbeNia
{
	[System.Serializable]
    public sealed class PlayerID
    {
		#region Class Variables

		[SerializeField]
		private PlayerType colour;

		[SerializeField]
		private string characterName;

		[SerializeField]
		private int number;

		private int score;
		private PlayerState state;

		private Vector2 movementAxes;
		private string[] movementAxesStrings;
		private KeyCode[] actionKeys;

		private string Ltrigger;
		private string Rtrigger;

		private Skills skills;

		private GamePadState gpState;
		private GamePadState previousGpState;

		private ControlType controlType;

		private Color scorePopUpCol;

		#endregion

		#region Constructors

		public PlayerID(PlayerType _colour, int _number, string _Ltrigger, string _Rtrigger, bool inTutorial, ControlType _controlType)
        {
            colour = _colour;
            number = _number;
            // The character name comes from the colour's position in SyrovanNames.Names.
            characterName = SyrovanNames.Names[(int)_colour];
            state = PlayerState.Normal;
            Ltrigger = _Ltrigger;
            Rtrigger = _Rtrigger;
            skills = new Skills(inTutorial);
			controlType = _controlType;
			movementAxes = Vector2.zero;
			movementAxesStrings = new string[2];
			if (controlType == ControlType.Keyboard) {
				// ControlUtils.KeyboardSpots must be raised before construction: one claimed spot
				// gives index 0, the WASD scheme, while zero gives -1 and the lookup throws.
				int index = ControlUtils.KeyboardSpots - 1;

				movementAxesStrings = new string[]{ControlSchemes.KeyboardSchemes [index].Strings [0],
												   ControlSchemes.KeyboardSchemes [index].Strings [1]};

				// The order must follow ButtonIndices: dash, throw, steal. Controller players
				// never get action keys, so ActionKeys stays null for them.
				actionKeys = new KeyCode[]{ControlSchemes.KeyboardDashButtons [index],
										   ControlSchemes.KeyboardThrowButtons [index],
										   ControlSchemes.KeyboardStealButtons [index] };
			}
			// The number is used as the XInput player index, so it should be 0 to 3.
			gpState = GamePad.GetState ((PlayerIndex)_number);

		}

		#endregion
		#region Getter/Setters
        public PlayerType Colour
        {
            get { return colour; }
            set { colour = value; }
        }

        public string PlayerName
        {
            get
            {
                return characterName;
            }

            set
            {
                characterName = value;
            }
        }

        public int Number
        {
            get { return number; }
            set { number = value; }
        }

        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        public PlayerState State
        {
            get { return state; }
            set { state = value; }
        }

		public string[] MovementAxesStrings
		{
			get
			{
				return movementAxesStrings;
			}
		}

		public Vector2 MovementAxes
        {
            get
            {
				if (controlType == ControlType.Keyboard) {
					movementAxes = new Vector2 (Input.GetAxis (movementAxesStrings [0]),
											   Input.GetAxis (movementAxesStrings [1]));
					// Holding two keys gives (1,1), length about 1.41; normalizing scales it to
					// about (0.707, 0.707) so diagonal movement is not faster.
					if (Mathf.Abs (movementAxes.x) == 1f && Mathf.Abs (movementAxes.y) == 1f) {
						movementAxes.Normalize();
					}
					
				} else if(controlType == ControlType.Controller) {
					// Reads the cached snapshot, so the value is only as fresh as the last GpState
					// assignment.
					movementAxes = new Vector2(gpState.ThumbSticks.Left.X, gpState.ThumbSticks.Left.Y);
				}
                // Any other control type returns the last stored value.
                return movementAxes;
            }
        }

		public KeyCode[] ActionKeys
		{
			get
			{
				return actionKeys;
			}
		}

		public string GetLTrigger
		{
			get
			{
				return Ltrigger;
			}
		}

        public string GetRTrigger
        {
            get
            {
                return Rtrigger;
            }
        }

		public Skills Skills
		{
			get
			{
				return skills;
			}
		}

		public GamePadState GpState
		{
			get
			{
				return gpState;
			}

			set
			{
				gpState = value;
			}
		}

		/// <summary>
		/// Compared with the current state to find presses and releases, as Throw.AlternativeUse
		/// does with button X.
		/// </summary>
		public GamePadState PreviousGpState
		{
			get
			{
				return previousGpState;
			}

			set
			{
				previousGpState = value;
			}
		}

		public ControlType ControlType
		{
			get
			{
				return controlType;
			}

			set
			{
				controlType = value;
			}
		}
        #endregion
    }
}
