/*
 * Builds the SceneLevel5 hierarchy for the exercise tests. An ExerciseManager gets two particle
 * systems and a story controller, and a UI controller gets a hidden bench of six pose buttons. The
 * view holds the player armature, six cue slots, the heart fill, a three-digit counter and the
 * rating labels. The bench buttons call the view, not the UI controller, and both controllers are
 * handed to the manager just before the root is switched on.
 */
using UnityEngine;
using UnityEngine.UI;
using GalneTor;
using DragonBones;

public static partial class Scenes {
    /// <summary>
    /// SceneLevel5: ExerciseManager with its particles, the story, the UI (menu, bench of six pose
    /// buttons wired to OnClickBenchTool(1..6), hand tip) and the view (model, player, six cue slots
    /// at y -2, heart at y 4, a three-step counter, the good/perfect/oops labels).
    /// </summary>
    public static ExerciseManager Level5() {
        Transform root = Root("SceneLevel5");
        Transform canvas = Canvas(root);
        ExerciseManager manager = Add<ExerciseManager>("ExerciseManager", root);
        manager.levelfinishParticle = Add<ParticleSystem>("LevelFinish", root);
        manager.quanpingParticle = Add<ParticleSystem>("QuanPing", root);
        manager.storyController = Add<ExerciseStoryController>("Story", root);

        ExerciseUIController ui = Add<ExerciseUIController>("UI", canvas);
        ui.kitMenu = Menu(ui.transform, MenuType.RESET);
        ui.itemHandTip = Add<RectTransform>("HandTip", ui.transform);
        Add<Image>("Hand", ui.itemHandTip);
        GameObject bench = Node("LayerBench", ui.transform, typeof(RectTransform), typeof(ActionKit), typeof(BenchKit));
        // Hidden until the lock is passed, as the tests check.
        bench.SetActive(false);
        ui.layerBench = bench;

        ExerciseViewController view = Add<ExerciseViewController>("View", canvas);
        for (int i = 1; i <= 6; i++) {
            // The copy gives each lambda its own value. Capturing i itself would hand every button
            // the loop's final value, 7.
            int index = i;
            // Pose buttons are the bench's only children, so child k-1 is pose k, which is how the
            // tests tap a pose.
            Node("Pose" + i, bench.transform, typeof(RectTransform), typeof(UITouch)).GetComponent<UITouch>().onTouchClick.AddListener(() => view.OnClickBenchTool(index));
        }
        view.kitModel = Add<ActionKit>("Model", view.transform);
        view.animPlayer = Add<UnityArmatureComponent>("Player", view.kitModel.transform);
        view.tranTipsPanel = Add<RectTransform>("Tips", view.transform);
        for (int i = 0; i < 6; i++) {
            Transform slot = Add<RectTransform>("Slot" + (i + 1), view.tranTipsPanel);
            // x runs from -3 for Slot1 to 2 for Slot6. The tests read a cue's pose from its slot's
            // sibling index plus one, and compare its "Cue" child's height against the slot's.
            slot.localPosition = new Vector3(i - 3, -2, 0);
            Add<RectTransform>("Cue", slot);
        }
        view.imgTips = Add<Image>("ImgTips", view.transform);
        view.kitHeart = Add<ActionKit>("Heart", view.transform);
        view.kitHeart.transform.localPosition = new Vector3(0, 4, 0);
        view.proHeart = Add<Image>("Fill", view.kitHeart.transform);
        view.layerCounter = Node("Counter", view.transform, typeof(RectTransform));
        view.rtTranCounter = Add<RectTransform>("Numbers", view.layerCounter.transform);
        for (int i = 0; i < 3; i++) {
            // Three counter digits, matching the counter/2, counter/1 and counter/0 sounds the
            // countdown plays.
            Add<ActionKit>("N" + i, view.rtTranCounter);
        }
        view.kitGood = Node("Good", view.transform, typeof(Image), typeof(ActionKit)).GetComponent<ActionKit>();
        view.kitPerfect = Node("Perfect", view.transform, typeof(Image), typeof(ActionKit)).GetComponent<ActionKit>();
        view.kitOops = Node("Oops", view.transform, typeof(Image), typeof(ActionKit)).GetComponent<ActionKit>();

        manager.uiController = ui;
        manager.viewController = view;
        // Switched on only after the manager holds both controllers.
        root.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Registering the builder lets SceneManager.LoadScene create the level by name.
    /// </summary>
    public static void RegisterLevel5() {
        EngineHost.RegisterScene("SceneLevel5", () => Level5());
    }
}
