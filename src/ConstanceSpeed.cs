/*
 * Moves the object by a fixed world velocity every physics step by setting its transform directly.
 */
using UnityEngine;

public class ConstanceSpeed : MonoBehaviour
{
    public Vector3 velocity;

    private void FixedUpdate()
    {
        transform.position += velocity * Time.fixedDeltaTime;
    }
}
