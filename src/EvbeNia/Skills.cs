/*
 * Tracks which of four player skills are unlocked: all start locked in the tutorial and unlocked
 * otherwise.
 */
using UnityEngine;

namespace EvbeNia
{
	public class Skills
	{
		private bool sabotaging;
		private bool dashing;
		private bool stealing;
		private bool throwing;

		public Skills(bool inTutorial) {
			if (inTutorial) {
				sabotaging = dashing = stealing = throwing = false;
			} else {
				sabotaging = dashing = stealing = throwing = true;
			}
		}

		// Function used to test each skill
		public bool Check(bool skill, bool inTutorial) {
			// Outside the tutorial every skill passes; inside it the skill's own flag decides,
			// e.g. Check(false, true) is false and Check(false, false) is true.
			if (!inTutorial) {
				return true;
			}
			else if (skill == true) {
				return true;
			}
			else {
				return false;
			}
		}

		public bool Sabotaging
		{
			get
			{
				return sabotaging;
			}

			set
			{
				sabotaging = value;
			}
		}

		public bool Dashing
		{
			get
			{
				return dashing;
			}

			set
			{
				dashing = value;
			}
		}

		public bool Stealing
		{
			get
			{
				return stealing;
			}

			set
			{
				stealing = value;
			}
		}

		public bool Throwing
		{
			get
			{
				return throwing;
			}

			set
			{
				throwing = value;
			}
		}
	}
}
