/*
 * Turns a Text mesh into an outline made of twelve colored, offset shadow copies of the glyphs,
 * with the unchanged glyphs drawn last. Each ApplyShadowZeroAlloc pass appends a copy of a vertex
 * range and turns that range into the shadow, so shadows collect at the front of the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ToJ Effects/Better Outline", 0)]
[RequireComponent(typeof(Text))]
public class BetterOutline : Shadow
{
	protected BetterOutline()
	{}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!this.IsActive())
			return;
		
		var output = new List<UIVertex>();
		vh.GetUIVertexStream(output);
		
		
		int orgCount = output.Count;
		int width = 1;

		// Folds multiple direction outline into single outline.
		int start = 0;
		int end = 0;
		for (int x = -width; x <= width; x++)
		{
			for (int y = -width; y <= width; y++)
			{
				if (x == 0 && y == 0)
				 	continue;

				// Each pass shadows the block that the previous pass appended. N glyph vertices
				// grow to 13N after all twelve passes.
				start = end;
				end = output.Count;

				// .707 is about 1/√2, so diagonal steps land at roughly the full effectDistance
				// and axis steps at 0.707 of it.
				ApplyShadowZeroAlloc(output, effectColor, start, output.Count, x * this.effectDistance.x*.707f, y * this.effectDistance.y*.707f);
			}
		}

		// Unity can't generate a step inbetween size of 0, 0.5, 1.0, 2.0 - fourfill that gap
		start = end;
		end = output.Count;
		ApplyShadowZeroAlloc(output, effectColor, start, output.Count, -this.effectDistance.x, 0);
		start = end;
		end = output.Count;
		ApplyShadowZeroAlloc(output, effectColor, start, output.Count, this.effectDistance.x, 0);
		start = end;
		end = output.Count;
		ApplyShadowZeroAlloc(output, effectColor, start, output.Count, 0, -this.effectDistance.y);
		start = end;
		end = output.Count;
		ApplyShadowZeroAlloc(output, effectColor, start, output.Count, 0, this.effectDistance.y);

		if (GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text")) {
			// The first Count minus orgCount vertices are exactly the shadow copies.
			for (int i = 0; i < output.Count - orgCount; ++i) {
				// set uv1 to 0, since fancy text displays as long as uv1 is (0, 0)
				var to = output[i];
				to.uv1 = new Vector2(0, 0);
				output[i] = to;
			}
		}

		vh.Clear();
		vh.AddUIVertexTriangleStream(output);
	}
}
