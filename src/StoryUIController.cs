/*
 * OnEnter and OnExit are empty, so calls to them have no effect.
 */
using UnityEngine;
using DG.Tweening;
using GalneTor;

public class StoryUIController : BaseLayerWidget {
	public override void OnEnter( ) {
	}
	
	public override void OnExit( ) {
	}
}
