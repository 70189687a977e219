/*
 * Stats shared by units of one type. Unit reads fpt as its search radius for reachable cells.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitStats", menuName = "Custom/UnitStats")]
public class UnitStats : ScriptableObject
{
    public int fpt;
    public float defense;
    public float attack;
}
