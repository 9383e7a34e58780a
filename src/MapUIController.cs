/*
 * Routes map-screen menu input to the map view: Awake caches the MapManager's view controller and
 * hooks both inputs, a RESET menu pick resets the map through the view, and a more-game click
 * closes the menu kit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GalneTor;

public class MapUIController : MonoBehaviour {
	private MapManager Manager;
	private MapViewController viewController;

    public MenuKit menuKit;
    public MoreGameButton btnMoreGame;
	void Awake( ) {
		Manager					= MapManager.Instance;
		viewController			= Manager.viewController;

        // Removing before adding keeps exactly one subscription of this handler.
        menuKit.clickItemHandler -= OnClickMenuItem;
        menuKit.clickItemHandler += OnClickMenuItem;
        btnMoreGame.OnMouseClick.AddListener(OnClickBtnMoreGame);
	}

	public void Init( ) {
	}
	
	public IEnumerator ShowUI( ) {
		yield return new WaitForSeconds(0.1f);
	}

    private void OnClickMenuItem(MenuType type) {
        switch(type) {
            case MenuType.RESET:
                viewController.OnClickResetMenuItem();
                break;
        }
    }

    private void OnClickBtnMoreGame() {
        menuKit.OnClose();
    }
}
