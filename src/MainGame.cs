using UnityEngine;

public class MainGame : MonoBehaviour
{
    public static MainGame Instance;

    public GameObject Player;
    public PoliceManager PoliceOfficer;
    public GameObject[] Pickups;
    public VirtualCity City;
    public Reign.ScoreDesc AchievementsDesc;

    // Static: a second Init would add the same achievements to GameAchievements' cache again and throw.
    private static bool achievementsInitialized;

    private void Awake()
    {
        Instance = this;
        Player = SpawnPlayer(GameData.Car, transform.position, transform.rotation);
    }

    private void Start()
    {
        City.InitializeCity();
        if (!achievementsInitialized)
        {
            achievementsInitialized = true;
            GameAchievements.Init(AchievementsDesc);
        }
    }

    public void SwitchCar(string carName)
    {
        GameObject oldCar = Player;
        Player = SpawnPlayer(carName, oldCar.transform.position, oldCar.transform.rotation);
        Player.GetComponent<Rigidbody>().velocity = oldCar.GetComponent<Rigidbody>().velocity;
        Destroy(oldCar);
    }

    /// <summary>
    /// The car prefabs are plain cars on layer "Car", shared with the car selection screen, so the
    /// spawned one is made the player here.
    /// </summary>
    private GameObject SpawnPlayer(string carName, Vector3 position, Quaternion rotation)
    {
        GameObject car = Instantiate(Resources.Load<GameObject>("Cars/" + carName), position, rotation);
        car.name = carName;
        int playerLayer = LayerMask.NameToLayer("Player");
        foreach (Transform part in car.GetComponentsInChildren<Transform>(true))
        {
            part.gameObject.tag = "Player";
            part.gameObject.layer = playerLayer;
        }
        return car;
    }
}
