using System;
using UnityEngine;

// The texture a food blueprint shows on its food, pack and can.
[Serializable]
public class EumsikBoksaTexture
{
	public Texture texture;

	public Texture GetTexture()
	{
		return texture;
	}
}
