/*
 * Scene manager that exposes itself through a static Instance. It enters the UI and then the view
 * controller once loading is removed, and loads SceneLevel7 when the scene ends.
 */
using UnityEngine;
using GalneTor;

/// <summary>
/// Test Manager
/// </summary>
public class TestManager : GamePageManager
{
    public static TestManager Instance;
    [Space]
    public TestUIController uiController;
    public TestViewController viewController;

    #region Process

    private void Awake()
    {
        // Set in Awake, so it is ready before any Start method in the scene runs.
        Instance = this;
    }

    //Call this when scene run now
    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        OnSceneStart();
    }

    #endregion Process

    public void OnStoryStart()
    {
    }

    public void OnSceneStart()
    {
        uiController.OnEnter();
        viewController.OnEnter();
    }

    public void OnSceneEnd()
    {
        var loading = Loading.Create("SceneLevel7");
        loading.nextDelay = 1;
    }
}
