/*
 * Holds one shared profile ID, empty by default, that PlayerData appends to its single-value keys.
 */
using UnityEngine;

public class Profiles : MonoBehaviour
{
	public static string ID = string.Empty;
}
