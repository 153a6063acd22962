// Helpers the scenes are built with: named objects in a hierarchy, boxes, labels and sprites.
using System;
using UnityEngine;

public static class Build
{
	/// <summary>The game server stand-in that the URL fields point at (setting GAME_SERVER).</summary>
	public static string Server
	{
		get
		{
			// When GAME_SERVER is unset or empty, the loopback address on port 8085 is used.
			string url = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:8085/";
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	public static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		GameObject go = new GameObject(name);
		// The parent is set before localPosition, so x, y and z are offsets from the parent, or
		// world coordinates when there is no parent.
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, z);
		// The object is deactivated only after it is placed.
		if (!active) go.SetActive(false);
		return go;
	}

	public static GameObject Asset(GameObject go) => Engine.Asset(go);

	public static BoxCollider Box(GameObject go, float sx, float sy, float sz, float cy = 0, float cz = 0)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(sx, sy, sz);
		// The collider centre can be shifted only in y and z; x stays 0.
		box.center = new Vector3(0, cy, cz);
		return box;
	}

	/// <summary>
	/// The position arguments place the object itself, while sx, sy, sz, cy and cz size and shift
	/// its box collider.
	/// </summary>
	public static GameObject Boxed(string name, GameObject parent, float x, float y, float z, float sx, float sy, float sz, float cy = 0, float cz = 0)
	{
		GameObject go = Make(name, parent, x, y, z);
		Box(go, sx, sy, sz, cy, cz);
		return go;
	}

	public static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel label = Make(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static UISprite Sprite(string name, GameObject parent)
	{
		return Make(name, parent).AddComponent<UISprite>();
	}
}
