/*
 * Empty OnEnter and OnExit, so the manager's calls here do nothing.
 */
using UnityEngine;
using DG.Tweening;
using GalneTor;

public class StoryEndUIController : BaseLayerWidget {
	public override void OnEnter( ) {
	}
	
	public override void OnExit( ) {
	}
}
