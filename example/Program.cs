// Starts the game on the stand-in engine: plays the Game scene, or with the argument "CarSelect" the
// car selection scene, and prints what a player would see.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        // Register must run first: it ties the names "Game" and "CarSelect" to their builders and
        // adds the car and dialog resources those scenes use.
        EngineLoop.Start();
        Scenes.Register();
        // The test is exact and case-sensitive, so no argument or any other first argument plays
        // the Game scene.
        if (args.Length > 0 && args[0] == "CarSelect")
        {
            PlayCarSelect();
        }
        else
        {
            PlayGame();
        }
        EngineLoop.Quit();
    }

    static void PlayGame()
    {
        SceneManager.LoadScene("Game");
        var city = Object.FindObjectsOfType<VirtualCity>()[0];
        // The lambda reads city.Center when OnGenerated fires, not when the listener is added.
        city.OnGenerated.AddListener(() => Debug.Log("City centre: " + city.Center));
        var cop = Object.FindObjectsOfType<PursuitAI>()[0];
        Object.FindObjectsOfType<PoliceManager>()[0].OnBusted.AddListener(() => Debug.Log("Busted!"));
        Debug.Log("Car: " + GameData.Car + ", money: " + GameData.Money);
        // Twelve one-second steps of game time. In the sixth, the touch lasts only the first 0.3 s
        // and the other 0.7 s run with no finger, so every step still totals 1 s.
        for (int second = 1; second <= 12; second++)
        {
            // A finger on the right half of the screen steers right for part of the sixth second.
            Input.SetTouches(second == 6 ? new[] { new Vector2(Screen.width * 0.8f, 100f) } : new Vector2[0]);
            EngineLoop.Run(second == 6 ? 0.3f : 1f);
            Input.SetTouches();
            if (second == 6)
            {
                EngineLoop.Run(0.7f);
            }
            // The player is read anew each step, so the log follows whatever object MainGame
            // currently reports.
            var player = MainGame.Instance.Player;
            // BustedProgress, which PoliceManager keeps between 0 and 1, prints with two decimals
            // and the cop distance with one.
            Debug.LogFormat("t={0:0}s  player {1} at {2}  money {3}  cop distance {4:0.0}  busted {5:0.00}", Time.time,
                player.name, player.transform.position, GameData.Money,
                Vector3.Distance(cop.transform.position, player.transform.position),
                MainGame.Instance.PoliceOfficer.BustedProgress);
        }
    }

    static void PlayCarSelect()
    {
        SceneManager.LoadScene("CarSelect");
        EngineLoop.Frame();
        // BuildCarSelect adds no CarInfo itself, so the cars listed here are those the selector
        // has set up under itself by the end of that first frame.
        var selector = Object.FindObjectsOfType<CarSelector>()[0];
        Debug.Log("Cars: " + string.Join(", ", selector.GetComponentsInChildren<CarInfo>()
            .Select(car => car.name + " at x=" + car.transform.position.x)));
        Print(selector);
        // The x delta is SpaceX divided by Sensitive. The same event goes to both drag callbacks,
        // and a fresh empty one ends the drag.
        var drag = new PointerEventData { delta = new Vector2(selector.SpaceX / selector.Sensitive, 0f) };
        selector.OnInitializePotentialDrag(drag);
        selector.OnDrag(drag);
        selector.OnEndDrag(new PointerEventData());
        EngineLoop.Run(2f);
        Debug.Log("Dragged to the next car.");
        Print(selector);
        if (!selector.SelectionOwned)
        {
            // HaveEnoughMoney only chooses the log text. Buy is called either way, and whether it
            // worked is read back from SelectionOwned.
            Debug.Log(selector.HaveEnoughMoney ? "Buy" : "Buy: not enough money");
            selector.Buy();
            Print(selector);
        }
        if (selector.SelectionOwned)
        {
            Debug.Log("Confirm");
            selector.Confirm();
        }
        else
        {
            Debug.Log("Return");
            selector.Return();
        }
        EngineLoop.Frame();
        Debug.Log("Scene loaded: " + SceneManager.GetActiveScene().name + ", car: " + GameData.Car);
    }

    static void Print(CarSelector selector)
    {
        Debug.LogFormat("Selection: {0}  price {1}  owned {2}  money {3}  owned cars: {4}", selector.Selection.name,
            selector.SelectionPrice, selector.SelectionOwned, selector.Money, string.Join(", ", GameData.OwnedCars));
    }
}
