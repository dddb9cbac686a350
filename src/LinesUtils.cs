/*
 * Batches thick line segments in shared static buffers and draws them as coloured quads with
 * Unity's GL immediate mode. AddLine stores two points per segment, with a colour and width at
 * each end, and flushes on its own when the buffer fills. Callers must call DrawLines to draw
 * whatever remains. DrawOutlinesAroundQuad builds a rectangle frame from four such segments. The
 * material is created on the first draw and reused until DestroyMaterial drops it.
 */
using UnityEngine;

public class LinesUtils
{
    static readonly int MAX_POINTS = 300;
	static Material material = null;

    static Vector2[] points = new Vector2[MAX_POINTS];
    static Color[] colors = new Color[MAX_POINTS];
    static float[] widths = new float[MAX_POINTS];
    
    /// <summary>
    /// Always even, because points are stored in pairs: a segment's start sits at an even index and
    /// its end at the next one.
    /// </summary>
    static int currentIndex = 0; // currently available free index
	
	public static void DestroyMaterial()
	{
		// Destroys it; the next draw creates a fresh material.
		Object.Destroy(material);
		material = null;
	}
	
	public static void DrawOutlinesAroundQuad(Color p_color, float p_linesThickness, float p_offset, float p_x, float p_y, float p_width, float p_height)
	{
		Rect borderRect = new Rect(
			p_x,
			p_y,
			p_width,
			p_height);
		
		// The top edge extends half the thickness past each end to cover the corners, and p_offset
		// moves every edge inwards. For x=0, y=0, width 100, height 50, thickness 4, offset 2: top
		// (0,2)-(100,2), bottom (0,48)-(100,48), sides (2,4)-(2,46) and (98,4)-(98,46).
		Vector2 p0 = new Vector2(borderRect.x - p_linesThickness / 2 + p_offset, borderRect.y + p_offset);
		Vector2 p1 = new Vector2(borderRect.x + borderRect.width + p_linesThickness / 2 - p_offset, borderRect.y + p_offset);
		LinesUtils.AddLine(p0, p1, p_color, p_linesThickness);

		Vector2 p2 = p0 + new Vector2(0, borderRect.height - 2 * p_offset);
		Vector2 p3 = new Vector2(p1.x, p2.y);
		LinesUtils.AddLine(p2, p3, p_color, p_linesThickness);

		Vector2 pa = p0 + new Vector2(p_linesThickness / 2, p_linesThickness / 2);
		Vector2 pb = new Vector2(pa.x, p2.y - p_linesThickness / 2);
		LinesUtils.AddLine(pa, pb, p_color, p_linesThickness);

		Vector2 pc = new Vector2(p1.x - p_linesThickness / 2, pa.y);
		Vector2 pd = new Vector2(pc.x, pb.y);
		LinesUtils.AddLine(pc, pd, p_color, p_linesThickness);   
	}
	
	public static void AddLine(Vector2 p_0, Vector2 p_1, Color p_c0, float p_width0)
	{
		AddLine(p_0, p_1, p_c0, p_c0, p_width0, p_width0);
	}

    public static void AddLine(Vector2 p_0, Vector2 p_1, Color p_c0, Color p_c1, float p_width0, float p_width1)
    {
        // A flush resets currentIndex to 0, and because MAX_POINTS is even the pair written below
        // always fits.
        if (currentIndex >= MAX_POINTS)
        {
            DrawLines();
        }
        points[currentIndex] = p_0;
        colors[currentIndex] = p_c0;
        widths[currentIndex] = p_width0;
        currentIndex++;

        points[currentIndex] = p_1;
        colors[currentIndex] = p_c1;
        widths[currentIndex] = p_width1;
        currentIndex++;
    }
    
    public static void DrawLines()
    {
        DrawLines(currentIndex, points, colors, widths);
        currentIndex = 0;
    }

    public static void DrawLines(int p_count, Vector2[] p_points, Color[] p_colors, float[] p_widths)
    {
        // Nothing is drawn while the shared buffer is empty.
        if (currentIndex > 0)
        {
			if (material == null)
			{
		        material = new Material(Shader.Find("Lines-Rendering"));
				material.hideFlags = HideFlags.HideAndDontSave;
				material.shader.hideFlags = HideFlags.HideAndDontSave;
			}
            material.SetPass(0);

            GL.Begin(GL.QUADS);

            for (int i = 0, count = p_count; i < count; ++i)			
            {

			    // Equals (p1.y - p0.y, p0.x - p1.x), the segment direction turned 90 degrees.
			    // Halving the unit normal and scaling it by width puts half the width on each
			    // side.
			    Vector3 zVector = new Vector3(p_points[i + 1].y, p_points[i].x, 0) - 
					new Vector3(p_points[i].y, p_points[i + 1].x, 0);
	
				Vector3 normalVector = zVector.normalized * 0.5f;

				Vector3 shift = normalVector * p_widths[i];
				
				// Each segment emits one quad: start minus and plus shift, then end plus and
				// minus. The vertices go round the quad, and colour and width may differ at each
				// end.
				Vector3 p0 = new Vector3(p_points[i].x, p_points[i].y, 0);
                GL.Color(p_colors[i]);
                GL.Vertex(p0 - shift);
				
                GL.Color(p_colors[i]);
                GL.Vertex(p0 + shift);				
				
                // Moves to the segment's end point, so the loop advances two entries per quad.
                i++;
				
				shift = normalVector * p_widths[i];
				
				Vector3 p1 = new Vector3(p_points[i].x, p_points[i].y, 0);
				
                GL.Color(p_colors[i]);
                GL.Vertex(p1 + shift);
				
                GL.Color(p_colors[i]);
                GL.Vertex(p1 - shift);
            }

            GL.End();
        }
    }

}
