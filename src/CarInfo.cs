/*
 * Holds a car's price and reports whether it is owned, looked up by object name through GameData.
 */
using UnityEngine;

public class CarInfo : MonoBehaviour
{
    public int Price = 200;

    public bool Owned
    {
        get { return GameData.Own(name); }
    }
}
