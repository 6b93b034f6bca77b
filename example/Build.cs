// Small makers for the scene builders: objects with components, buttons, texts, sprites (art is blank: a sprite is its name).
using UnityEngine;

public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
	{
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	public static tk2dSprite Sprite(string name, Transform parent, float x = 0, float y = 0)
	{
		tk2dSprite s = Add<tk2dSprite>(name, parent, x, y);
		s.SetSprite(name);
		return s;
	}

	public static tk2dSlicedSprite Sliced(string name, Transform parent, float width, float height, float x = 0, float y = 0)
	{
		tk2dSlicedSprite s = Add<tk2dSlicedSprite>(name, parent, x, y);
		s.SetSprite(name);
		s.dimensions = new Vector2(width, height);
		return s;
	}

	public static tk2dTextMesh Text(string name, Transform parent, float x = 0, float y = 0)
	{
		return Add<tk2dTextMesh>(name, parent, x, y);
	}

	// A tk2d UI button: the item, its BoxCollider (the item clicks only while it is enabled), the
	// tag the code looks up, and a sliced sprite as its face.
	public static tk2dUIItem Button(string name, Transform parent, float x, float y, float width, float height, string tag = "Untagged")
	{
		GameObject go = Obj(name, parent, x, y);
		go.tag = tag;
		go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
		Sliced(name + "Sprite", go.transform, width, height);
		return go.AddComponent<tk2dUIItem>();
	}

	// The text on a button.
	public static tk2dTextMesh Label(tk2dUIItem button)
	{
		return Text(button.name + "Text", button.transform);
	}

	// A scroll area with its collider and the content that scrolls.
	public static tk2dUIScrollableArea Scroll(string name, Transform parent, float x, float y, float width, float length, out Transform content)
	{
		tk2dUIScrollableArea area = Add<tk2dUIScrollableArea>(name, parent, x, y);
		area.gameObject.AddComponent<BoxCollider>().size = new Vector3(width, length, 1);
		area.VisibleAreaLength = length;
		content = Obj("content", area.transform).transform;
		return area;
	}
}
