/*
 * Bobs a tutorial arrow 50 units up and down while canPoint is true, following each 0.5 s tween
 * with a 0.75 s wait. PointTo starts the loop and raises the sprite's sorting order, and
 * despawning stops it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class TutorialArrow : MonoBehaviour {

	public tk2dSprite sprite;
	private IEnumerator pointRoutine;
	public bool canPoint;

	void Awake(){
		pointRoutine = CoPoint();
	}

	public void PointTo(){
		canPoint = true;
		StopCoroutine(pointRoutine);
		StartCoroutine(pointRoutine);
		sprite.SortingOrder = GameController.Instance.layerManager.GetNextHighestSortingLayer();
	}
	
	void OnDespawned(){
		canPoint = false;
		StopCoroutine(pointRoutine);
	}

	public IEnumerator CoPoint(){
		while(canPoint)
		{
			transform.DOMoveY(transform.position.y + 50, 0.5f).SetEase(Ease.InSine);
			yield return new WaitForSeconds(0.75f);
			transform.DOMoveY(transform.position.y - 50, 0.5f).SetEase(Ease.OutSine);
			yield return new WaitForSeconds(0.75f);
		}
	}
}
