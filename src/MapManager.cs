/*
 * Runs the map scene. Init sets up the view and UI controllers. After loading, it may register the
 * map module, using whether the player came from the home scene, and then clears that flag. It
 * starts the UI coroutine, and then either plays the map animation at once or plays it only after
 * a rating popup closes.
 */
using UnityEngine;
using DragonBones;

public class MapManager : GamePageManager
{
    //singleton implementation
    public static MapManager Instance;

    [Space]
    public MapViewController viewController;
    public MapUIController uiController;
    
    // Awake
    void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {

        //View
        viewController.Init();

        //UI
        uiController.Init();

    }

    protected override void OnLoadingRemoved()
    {
        if (!GalneTor.GameKit.DEBUG.BUILD_RAW_APK) {
            // The second argument is the negated home-scene flag, read here before the next line
            // clears it.
            ModuleManager.Instance.EnterModule(GalneTor.GameKit.STUDIONAME + "map",!GalneTor.GameData.Instance.isFromeHomeScene);
        }

        GalneTor.GameData.Instance.isFromeHomeScene = false;

        uiController.StartCoroutine(uiController.ShowUI());
        int count = UnlockManager.instance.GetLvCompleteCount();
        // The rating popup needs current level 3, a completion count that is a positive multiple
        // of 3 and no earlier rating; a count of 6 shows it, while 4 does not. The map animation
        // then waits for the popup to close.
        if (UnlockManager.currentLv == 3 && count>0 &&  count % 3 == 0 && !UnlockManager.instance.GetRateused())
        {
            RateUsPopUp popUp = BasePopUp.Show<RateUsPopUp>("RateUsPopUp");
            popUp.onCloseEvent.AddListener(delegate() {
                viewController.StartCoroutine(viewController.ShowAnim());
            });
        }
        else
        {
            viewController.StartCoroutine(viewController.ShowAnim());
        }
    }
}
