/*
 * Declares two enums only, with no state or behavior.
 */
using UnityEngine;

namespace EvbeNia
{
	/// <summary>
	/// Default value is OwnScore (0), not NULL; unassigned fields start as OwnScore.
	/// </summary>
	public enum Sacrifice{OwnScore, ForeignScore, Sabotage, Snitch, Bomb, NULL}
	public enum SteeringBehavior{Flee, Seek, Wander, Arrive}
}
