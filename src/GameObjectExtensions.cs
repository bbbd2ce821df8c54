/*
 * Returns the object's component of type T, adding one only when GetComponent finds none.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static T GetAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }
}
