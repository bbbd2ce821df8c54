/*
 * Base type for the components that CharacterStatus switches off when a car breaks down.
 */
using UnityEngine;

public abstract class InputComponent : MonoBehaviour
{
}
