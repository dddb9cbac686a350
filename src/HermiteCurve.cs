/*
 * Measures the 2D length of a Catmull-Rom style Hermite spline through added control points and
 * maps a normalized distance along it to a fractional segment index. Adding or clearing points
 * marks the curve stale, and getCurveLength then calls initialize, which measures every segment at
 * a 100 by 100 scale and caches each segment length in the w of its starting point.
 * findIndexOfWorkingSubCurve reads those cached lengths and mCurveLength, so it needs initialize
 * to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class HermiteCurve {
	bool initialized = false;
	/// <summary>
	/// w of point i holds the length of the segment from point i to point i+1; points are added
	/// with w 0 until initialize fills it.
	/// </summary>
	List< Vector4 > mControlPoints = new List< Vector4 >();
	float mCurveLength = 0.0f;
	HermiteCurve mParent = null;
	Vector4 mExt1 = new Vector4(0,0,0,0);
	Vector4 mExt2 = new Vector4(0,0,0,0);
	
	public HermiteCurve() {
	}
	
	public void addControlPoint(float x, float y, float z) {
		mControlPoints.Add(new Vector4(x, y, z, 0));
		initialized = false;
	}
	
	public void clearControlPoints() {
		mControlPoints.Clear();
		mCurveLength = 0.0f;
		initialized = false;
	}
	
	public float getCurveLength() {
		initialize();
		return mCurveLength;
	}
	
	public void setParent(HermiteCurve p_parent) {
		mParent = p_parent;
	}
	
	int getControlPointCount() {
		return mControlPoints.Count;
	}
	Vector4 getControlPoint(int i) {
		return mControlPoints[i];
	}
	
	public float computeCurveLength(float p_width, float p_height) {
		return computeCurveLength(p_width, p_height, false);
	}
	
	void initialize() {
		if(initialized || getControlPointCount() < 2) return;
		
		// A 100 by 100 size makes both axis scales 1, so cached lengths are in control-point
		// units.
		mCurveLength = computeCurveLength(100, 100, true);
		
		initialized = true;
	}
	
	float findIndexOfWorkingSubCurve(float p_dt) {
		// Example: segment lengths 10 and 30 (total 40) with p_dt 0.5 give d 20; segment 0 fails,
		// the accumulator becomes 10, segment 1 matches, and the result is 1 + 10/30, about 1.33.
		float d = p_dt * mCurveLength;
		float distanceAccumulator = 0;
		
		// first and last control points don't have a subcurve.
		
		int index = -1;
		
		for(int i = 0, n = getControlPointCount() - 1 ; i < n ; ++i) {
			float l = getControlPoint(i).w;
			
			if(distanceAccumulator <= d && distanceAccumulator + l >= d) {
				index = i;
				break;
			}
			
			distanceAccumulator += l;
		}
		
		if(index != -1) {
			return index + (d - distanceAccumulator) / getControlPoint(index).w;
		}
		
		// -1 means d lies beyond the summed lengths, which happens when p_dt is outside 0 to 1.
		return -1;
	}
	
	float computeCurveLength(float p_width, float p_height, bool p_updateDistancesAtControlPoints) {
		// && binds tighter than ||, so fewer than two points always returns 0.
		if(p_updateDistancesAtControlPoints && initialized || getControlPointCount() < 2) return 0.0f;
		
		if(p_updateDistancesAtControlPoints) {
			// Clearing w first keeps stale lengths out of the tangent arithmetic, since
			// evaluateSubCurve blends all four components.
			for(int i = 0; i < mControlPoints.Count; i++) {
				Vector4 t = mControlPoints[i];
				mControlPoints[i] = new Vector4(t.x, t.y, t.z, 0);
			}
		}
		
		// Phantom end points reflect the second point through the first, and the second-to-last
		// through the last.
		mExt1 = getControlPoint(0) * 2.0f - getControlPoint(1);
		mExt2 = getControlPoint(getControlPointCount()-1) * 2.0f - getControlPoint(getControlPointCount()-2);
		
		float curveLength = 0.0f;
		
		// Create a local and scaled version of the control points.
		
		float axisSizeX = p_width/100.0f;
		float axisSizeY = p_height/100.0f;
		
		// first and last control points don't have a subcurve.
		
		for(int i = 0, n = getControlPointCount()-1 ; i < n ; ++i) {
			// Setup to evaluate a subcurve.
			
			Vector4 p0, p1, p2, p3;
			
			if(i == 0) {
				// If there are 2 control points only we need to create a ext control point.
				if(getControlPointCount() == 2) {
					p0 = mExt1;
					p3 = mExt2;
				} else {
					p0 = mExt1;
					p3 = getControlPoint(2);
				}
			} else if(i == n-1) {
				p0 = getControlPoint(i-1);
				p3 = mExt2;
			} else {
				p0 = getControlPoint(i-1);
				p3 = getControlPoint(i+2);
			}
		
			p1 = getControlPoint(i);
			p2 = getControlPoint(i+1);
		
			// Evaluate the subcurve using small subdivisions.
			
			float subCurveLength = 0.0f;
			float t = 0.0f;
			
			// The scale zeroes z and w, so only x and y add to the length.
			Vector4 lp = Vector4.Scale(mControlPoints[i], new Vector4(axisSizeX, axisSizeY, 0, 0));
			
			// Ten chords sampled at t 0.1 to 1.0, starting from point i, approximate the segment
			// length.
			for(int j = 0; j < 10; ++j) {
				t += 0.1f;
				
				Vector4 p = Vector4.Scale(evaluateSubCurve(t, p0, p1, p2, p3), new Vector4(axisSizeX, axisSizeY, 0, 0));
				
				subCurveLength += Vector4.Distance(p, lp);
				
				lp = p;
			}
			
			if(p_updateDistancesAtControlPoints) {
				Vector4 cp = mControlPoints[i];
				mControlPoints[i] = new Vector4(cp.x, cp.y, cp.z, subCurveLength);
			}
			
			curveLength += subCurveLength;
		}
		
		return curveLength;
	}
	
	Vector4 evaluateSubCurve(float p_dt, Vector4 p_p0, Vector4 p_p1, Vector4 p_p2, Vector4 p_p3) {
		Vector4 p = new Vector4(0,0,0,0);
		
		// Tangents are half the difference of the neighbouring points.
		Vector4 m0 = (p_p2 - p_p0) * 0.5f;
		Vector4 m1 = (p_p3 - p_p1) * 0.5f;
		
		float dt = p_dt;
		
		float dt2 = dt * dt;
		float dt3 = dt * dt2;
		
		// Hermite basis: t 0 returns p_p1 and t 1 returns p_p2.
		float blend0 = 2.0f * dt3 - 3.0f * dt2 + 1.0f;
		float blend1 = dt3 - 2.0f * dt2 + dt;
		float blend2 = dt3 - dt2;
		float blend3 = -2.0f * dt3 + 3.0f * dt2;
		
		p = p_p1 * blend0 + m0 * blend1 + m1 * blend2 + p_p2 * blend3;
		
		return p;
	}
}
