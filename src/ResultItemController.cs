/*
 * Sets the sorting order of one result row's parts relative to a given layer: the background goes
 * at layer + 2 and all texts and icons at layer + 3, so layer 10 gives 12 and 13.
 */
using UnityEngine;

public class ResultItemController : MonoBehaviour
{
	public tk2dTextMesh rankText;
	public tk2dTextMesh scoreText;
	public tk2dTextMesh playerText;
	public tk2dTextMesh depthText;

	public tk2dSlicedSprite bg;

	public tk2dSprite skullicon;
	public tk2dSprite depthIcon;

	public void MoveToLayer(int layer)
	{
		bg.SortingOrder = layer + 2;
		rankText.SortingOrder = layer + 3;
		scoreText.SortingOrder = layer + 3;
		playerText.SortingOrder = layer + 3;
		depthText.SortingOrder = layer + 3;
		skullicon.SortingOrder = layer + 3;
		depthIcon.SortingOrder = layer + 3;

	}

}
