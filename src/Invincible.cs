/*
 * A marker component: while the player carries it, PoliceManager never counts a cop as near.
 */
using UnityEngine;

public class Invincible : MonoBehaviour
{
}
