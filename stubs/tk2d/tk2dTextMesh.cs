// Stand-in for 2D Toolkit's text mesh: keeps text, colour and sorting order; draws nothing.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;

	public string text { get => _text; set => _text = value; }
	public void SetText(string value) { _text = value; }
	public void Commit() { }
	public Color color { get => _color; set => _color = value; }
	public int SortingOrder { get => GetComponent<Renderer>().sortingOrder; set => GetComponent<Renderer>().sortingOrder = value; }

	// No font here: every character counts 20 by 40 units, lines split on '\n'.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Bounds(Vector3.zero, new Vector3(longest * 20f, lines.Length * 40f, 0f));
	}
}
