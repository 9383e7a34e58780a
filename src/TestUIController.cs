/*
 * Logs the name of each Unity lifecycle callback as it runs, which shows their order; OnEnter,
 * OnExit and OnSceneDone do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using GalneTor;

public class TestUIController : MonoBehaviour
{
    public GalneTor.MenuKit menuKit;
    public void OnEnter()
    {
    }

    public void OnExit()
    {
    }

    public void OnSceneDone()
    {
    }

    void Awake()
    {
        print("Awake");
    }
    // Start is called before the first frame update
    void Start()
    {
        print("Start");
    }
    void OnEnable()
    {
        print("OnEnable");
    }

    // Update is called once per frame
    void Update()
    {
        // Logs every frame; FixedUpdate logs on each physics step, and OnGUI can log several times
        // per frame.
        print("Update");
    }

    void LateUpdate()
    {
        print("LateUpdate");
    }

    void FixedUpdate()
    {
        print("FixedUpdate");
    }
    void OnGUI()
    {
        print("OnGUI");
    }
    void OnDisable()
    {
        print("OnDisable");
    }
    void OnDestroy()
    {
        print("OnDestroy");
    }
    void Reset()
    {
        // Reset runs only in the editor, when the component is added or reset.
        print("Reset");
    }
}
