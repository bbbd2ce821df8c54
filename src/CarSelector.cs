/*
 * Turns every car prefab in Resources/Cars into a static showroom row and lets the player swipe
 * the camera sideways to pick one. Dragging moves the camera directly. Ending a drag hands the
 * last pointer delta to Update, which first coasts the camera and then eases it onto the selected
 * car. Whenever the camera moves, a ray from the screen centre picks the car under it as the
 * enlarged selection. Buy, Confirm and the scene buttons read and write GameData using that
 * selection's name and CarInfo.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CarSelector : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
{
    public LayerMask CarLayerMask;

    [SerializeField]
    GameObject selection;
    CarInfo info;

    Camera mainCamera;

    /// <summary>
    /// While true, Update animates the camera. It is cleared when a new press may start a drag, or
    /// when the camera settles on its target.
    /// </summary>
    bool spring;
    /// <summary>
    /// Holds the last drag delta in screen pixels. Only its x part ever moves the camera, because
    /// every use is scaled by (1, 0).
    /// </summary>
    Vector3 velocity;

    public float SpaceX = 10;
    public float SpaceY = 10;
    /// <summary>
    /// Converts pixel deltas to world units: a 50-pixel drag moves the camera 50 × 0.1 = 5 units
    /// along x.
    /// </summary>
    public float Sensitive = 0.1f;
    public Vector3 CameraOffset = new Vector3(0, 30, 40);
    public float SpringSpeed = 2;

    public Vector3 SelectionScale = Vector3.one * 2;

    public GameObject Selection
    {
        get { return selection; }
        // Assigning the current object does nothing. Otherwise the previous car goes back to unit
        // scale, the new one takes SelectionScale, and its CarInfo is cached for the price and
        // ownership properties.
        set
        {
            if (selection != value)
            {
                // 还原上一个物体
                if (selection != null)
                {
                    selection.transform.localScale = Vector3.one;
                }

                selection = value;
                // 放大当前物体
                value.transform.localScale = SelectionScale;

                // 拿数据
                info = selection.GetComponent<CarInfo>();
            }
        }
    }

    public int SelectionPrice
    {
        get
        {
            // If the selection has no CarInfo, its price reads as 0.
            if (info == null)
                return 0;
            return info.Price;
        }
    }

    public bool SelectionOwned
    {
        get
        {
            if (info == null) return false;
            return info.Owned;
        }
    }
    public bool HaveEnoughMoney
    {
        get
        {
            if (info == null) return false;
            // The comparison is strict: with 100 money and a price of 100, this returns false.
            return GameData.Money > SelectionPrice;
        }
    }
    public int Money { get { return GameData.Money; } }

    public bool CanLotto { get { return GameData.Money > 100; } }

    public string MainGameScene = "Game";
    public string SlotMachineSceneName = "SlotMachine";

    void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, so the mask
        // defaults to the "Car" layer.
        CarLayerMask = LayerMask.GetMask("Car");
    }

    void Start()
    {
        mainCamera = Camera.main;

        // Each prefab is placed by its load index along local x: with SpaceX 10, the third car (i
        // = 2) sits at x = 20.
        var cars = Resources.LoadAll<GameObject>("Cars");
        for (int i = 0; i < cars.Length; ++i)
        {
            var go = Instantiate(cars[i]);
            // Setting the instance name to the prefab name keeps it equal to the names stored in
            // GameData. Both the match below and Buy/Confirm depend on this.
            go.name = cars[i].name;
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.right * SpaceX * i;
            go.AddComponent<CFX2_AutoRotate>();
            // The remaining calls stop physics, trails, particles and input on the car and all its
            // children, so it stays still as a display.
            ForEachComponent<Rigidbody>(go, r =>
            {
                r.isKinematic = true;
            });
            ForEachComponent<TrailRenderer>(go, r =>
            {
                r.enabled = false;
            });
            ForEachComponent<ParticleSystem>(go, p =>
            {
                p.Stop();
            });
            ForEachComponent<InputComponent>(go, input =>
            {
                input.enabled = false;
            });

            // 选择当前车
            if (go.name == GameData.Car)
            {
                mainCamera.transform.position = go.transform.position + CameraOffset;

                Selection = go;
            }
        }
    }

    /// <summary>
    /// Collects every T on go and its children into a list taken from ListPool and calls action on
    /// each. The list goes back to the pool afterwards, so action must not keep it.
    /// </summary>
    void ForEachComponent<T>(GameObject go, System.Action<T> action) where T : Component
    {
        var results = ListPool<T>.Get(5);
        go.GetComponentsInChildren(results);
        for (int i = 0; i < results.Count; ++i)
        {
            action(results[i]);
        }
        ListPool<T>.Release(results);
    }

    void Update()
    {
        if (!spring) return;

        // Coasting phase: each frame the camera moves by velocity × Sensitive along x and the
        // speed is damped by (1 − 1.5·dt). At 60 fps that is about ×0.975 per frame. The selection
        // is re-picked as the camera passes cars.
        if (velocity.magnitude >= 1f)
        {
            mainCamera.transform.position += Vector3.Scale(velocity * Sensitive, new Vector3(1, 0));
            velocity = velocity * (1 - 1.5f * Time.deltaTime);// 增加阻力

            OnCameraPositionChanged();
        }
        else// 速度很慢了可以弹射到下一个位置
        {
             // 目标位置
            var target = Selection.transform.position + CameraOffset;
            if (Vector3.Distance(mainCamera.transform.position, target) <= 0.5f)
            {
                mainCamera.transform.position = target;
                spring = false;
            }
            else
            {
                mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, target,
                    SpringSpeed * Time.deltaTime);
            }
        }
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // A press that may become a drag stops the animation, so the finger takes over the camera
        // immediately.
        spring = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        mainCamera.transform.position += Vector3.Scale(eventData.delta * Sensitive, new Vector3(1, 0));
        OnCameraPositionChanged();
    }

    void OnCameraPositionChanged()
    {
        // 更新选择的车
        RaycastHit hit = new RaycastHit();
        var camRay = mainCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f));

        // Only cars within 100 units on CarLayerMask count. If nothing is hit, the current
        // selection stays.
        if (Physics.Raycast(camRay.origin, camRay.direction, out hit, 100f, CarLayerMask) == false)
            return;

        Selection = hit.transform.gameObject;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Update's settling phase reads Selection.transform, so springing needs a selection.
        if (Selection == null) return;

        spring = true;
        velocity = eventData.delta;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.pointerEnter == null) return;

        // The click counts only when it was not part of a drag and the pressed object's layer bit
        // is set in the mask. A zero velocity sends Update straight to settling on the clicked
        // car.
        if (!eventData.dragging && ((1 << eventData.pointerEnter.layer) & CarLayerMask.value) != 0)
        {
            Selection = eventData.pointerEnter;
            spring = true;
            velocity = Vector3.zero;

            Debug.Log(Selection);
        }
    }

    public void Buy()
    {
        // On a purchase, the car name is recorded, the price is deducted, and the owned-car count
        // is reported as the "allcars" progress value.
        if (GameData.Money > SelectionPrice)
        {
            GameData.AddCar(selection.name);
            GameData.Money -= SelectionPrice;
            GameAchievements.Unlock("newcar");
            GameAchievements.Report("allcars", GameData.OwnedCarsCount);
        }
    }

    public void Confirm()
    {
        // Saves the chosen car name before loading the main scene.
        GameData.Car = Selection.name;
        Return();
    }

    public void Return()
    {
        SceneManager.LoadScene(MainGameScene);
    }

    public void EnterCarSlotMachine()
    {
        SceneManager.LoadScene(SlotMachineSceneName);
    }

    public void ShowInAppPurchase()
    {
        var dialog = MaterialUI.DialogManager.CreateCustomDialog<GamePurchasement>(GamePurchasement.PrefabPath);
        // The dialog is initialized before it is shown.
        dialog.Initialize();
        dialog.Show();
    }
}
