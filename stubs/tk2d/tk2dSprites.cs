// Stand-in for 2D Toolkit's sprites (plain, sliced, tiled): keeps sprite name, colour, sorting order, flip, scale and dimensions; draws nothing.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] string _spriteName = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] bool _flipX;
	[SerializeField] bool _flipY;

	// host-facing: the name last given to SetSprite
	public string SpriteName => _spriteName;
	public void SetSprite(string spriteName) { _spriteName = spriteName; }
	public Color color { get => _color; set => _color = value; }
	public Vector3 scale { get => _scale; set => _scale = value; }
	public bool FlipX { get => _flipX; set => _flipX = value; }
	public bool FlipY { get => _flipY; set => _flipY = value; }
	public int SortingOrder { get => GetComponent<Renderer>().sortingOrder; set => GetComponent<Renderer>().sortingOrder = value; }

	// sliced and tiled sprites size their renderer's bounds from their dimensions
	protected void SetBounds(Vector2 dimensions)
	{
		GetComponent<Renderer>().bounds = new Bounds(transform.position, new Vector3(dimensions.x * _scale.x, dimensions.y * _scale.y, 0f));
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50, 50);
	public Vector2 dimensions { get => _dimensions; set { _dimensions = value; SetBounds(value); } }
	void Awake() { SetBounds(_dimensions); }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50, 50);
	public Vector2 dimensions { get => _dimensions; set { _dimensions = value; SetBounds(value); } }
	void Awake() { SetBounds(_dimensions); }
}
