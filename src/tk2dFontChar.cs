/*
 * Serializable record of plain public fields with no behaviour; Unity stores each field as
 * declared.
 */
using UnityEngine;

[System.Serializable]
public class tk2dFontChar
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 uv0;
	public Vector3 uv1;
	public bool flipped;
	public Vector2[] gradientUv;
	public float advance;
}
