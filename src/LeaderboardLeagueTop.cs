/*
 * An empty MonoBehaviour that adds no fields or behaviour to its object.
 */
using UnityEngine;

public class LeaderboardLeagueTop : MonoBehaviour
{
}
