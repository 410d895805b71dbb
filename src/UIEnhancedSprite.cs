using UnityEngine;


// UIEnhancedSprite with horizontal and vertical flipping

/// <summary>
/// Sprite is a textured element in the UI hierarchy.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Sprite (Basic)")]
public class UIEnhancedSprite : UISprite {

	// flipping bools
	public bool vflip;
	public bool hflip;
	
	/// <summary>
	/// The quad's four vertices stay fixed; flipping is done only by reordering the UV corners.
	/// </summary>
	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{

		// dont change this value!
		Vector2 inner = new Vector2(mOuterUV.xMin, mOuterUV.yMin);
		Vector2 outer = new Vector2(mOuterUV.xMax, mOuterUV.yMax);
		
		// vertices, nothing changed
		verts.Add(new Vector3(1f, 0f, 0f));
		verts.Add(new Vector3(1f, -1f, 0f));
		verts.Add(new Vector3(0f, -1f, 0f));
		verts.Add(new Vector3(0f, 0f, 0f));

		// normal uv mapping (4 cases)
		if (!this.vflip && !this.hflip)
		{

			// The UV corners follow the vertex order: top-right, bottom-right, bottom-left,
			// top-left.
			uvs.Add(outer);
			uvs.Add(new Vector2(outer.x,inner.y));
			uvs.Add(inner);
			uvs.Add(new Vector2(inner.x,outer.y));
		}
		// flipped vertically and horizontally
		else if ( this.vflip && this.hflip )
		{
			// Flipping both ways swaps each corner with its opposite, which is a 180-degree turn.
			uvs.Add(inner);
			uvs.Add(new Vector2(inner.x,outer.y));
			uvs.Add(outer);
			uvs.Add(new Vector2(outer.x,inner.y));
		}
		// flipped horizontally
		else if ( this.hflip )
		{
			uvs.Add(new Vector2(inner.x,outer.y));
			uvs.Add(inner);
			uvs.Add(new Vector2(outer.x,inner.y));
			uvs.Add(outer);
		}
		// flipped vertically
		else if ( this.vflip )
		{
			uvs.Add(new Vector2(outer.x,inner.y));
			uvs.Add(outer);
			uvs.Add(new Vector2(inner.x,outer.y));
			uvs.Add(inner);
		}
		
		// normal color handling
		cols.Add(color);
		cols.Add(color);
		cols.Add(color);
		cols.Add(color);
	}
}
