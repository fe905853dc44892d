/*
 * Holds one inspector flag, useMultipliers, for the ritual bases.
 */
using UnityEngine;

public class RitualBaseManager : MonoBehaviour
{
	public bool useMultipliers;
}
