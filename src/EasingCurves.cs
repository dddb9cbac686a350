/*
 * Provides static easing curves that map elapsed time t within duration d to a value moving from
 * start b to b + c. Most curves first normalize t by d. The in-out curves divide by d/2 instead,
 * so the first half runs with t below 1 and the second half is shifted back before its formula. No
 * curve clamps t, so times outside 0..d extrapolate, and d = 0 divides by zero.
 */
using UnityEngine;

public class EasingCurves
{
	//////////////////////////////////////////////////////////////////////////////
	//
	// LINEAR TWEENING
	//
	// simple linear tweening - no easing, no acceleration
	// Parameters:
	// p_elapsedTime: current time, in frames or seconds.
	// p_startValue: beginning value.
	// p_offsetValue: change in value (ending -beggining).
	// p_timeToMakeEasing: duration of the motion, in frames or seconds.
	/////////////////////////////////////////////////////////////////////////////
	public static float linearTween(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// Example: t=1, b=10, c=20, d=4 gives 20*1/4+10 = 15.
		return p_offsetValue * p_elapsedTime / p_timeToMakeEasing + p_startValue;
	}

	
	//////////////////////////////////////////////////////////////////////////////
	//
	// QUADRATIC TWEENING
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float easeInQuad(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// With b=0, c=100, t=1 and d=4, t becomes 0.25 and the result is 100*0.0625 = 6.25.
		p_elapsedTime /= p_timeToMakeEasing;
		return p_offsetValue * p_elapsedTime * p_elapsedTime + p_startValue;
	}
	
	public static float easeOutQuad(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		// Expands to c*(2t - t²)+b; with the same inputs (t=0.25) that gives 100*(0.5-0.0625) =
		// 43.75, ahead of linear.
		return -p_offsetValue * p_elapsedTime * (p_elapsedTime-2) + p_startValue;
	}

	public static float easeInOutQuad(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// Measures t in half-durations; the first branch reaches b + c/2 exactly at the midpoint
		// (t = 1).
		p_elapsedTime /= p_timeToMakeEasing/2;
		if (p_elapsedTime < 1)
			return p_offsetValue/2*p_elapsedTime*p_elapsedTime + p_startValue;
		p_elapsedTime--;
		// After the decrement t runs 0..1, and at the end (t = 1) the formula gives -c/2*(-1-1)+b
		// = b + c.
		return -p_offsetValue/2 * (p_elapsedTime*(p_elapsedTime-2) - 1) + p_startValue;
	}

	//////////////////////////////////////////////////////////////////////////////
	//
	// CUBIC TWEENING
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float easeInCubic(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		return p_offsetValue * p_elapsedTime * p_elapsedTime * p_elapsedTime + p_startValue;
	}

	public static float easeOutCubic(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		// Shifting to t-1 makes (t-1)³+1 run from 0 at the start to 1 at the end.
		p_elapsedTime--;
		return p_offsetValue * (p_elapsedTime * p_elapsedTime * p_elapsedTime + 1) + p_startValue;
	}

	public static float easeInOutCubic(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing/2;
		if (p_elapsedTime < 1)
			return p_offsetValue/2 * p_elapsedTime * p_elapsedTime * p_elapsedTime + p_startValue;
		// Shifting by 2 makes the second half start at (-1)³+2 = 1, i.e. b + c/2, matching the
		// first half, and end at 2, i.e. b + c.
		p_elapsedTime -= 2;
		return p_offsetValue/2 * (p_elapsedTime * p_elapsedTime * p_elapsedTime + 2) + p_startValue;
	}

	
	//////////////////////////////////////////////////////////////////////////////
	//
	// QUARTIC TWEENING
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float easeInQuart(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		return p_offsetValue * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime + p_startValue;
	}

	public static float easeOutQuart(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		p_elapsedTime--;
		// At the start (t-1)⁴-1 = 0 gives b; at the end it is -1, negated to give b + c.
		return -p_offsetValue * (p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime- 1) + p_startValue;
	}

	public static float easeInOutQuart(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing/2;
		if (p_elapsedTime < 1)
			return p_offsetValue/2 * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime + p_startValue;
		p_elapsedTime -= 2;
		// At the midpoint the shifted t is -1, so -c/2*(1-2) = c/2; at the end it is 0, so
		// -c/2*(-2) = c.
		return -p_offsetValue/2 * (p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime - 2) + p_startValue;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	//
	// QUINTIC TWEENING
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float easeInQuint(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		return p_offsetValue * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime + p_startValue;
	}

	public static float easeOutQuint(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		p_elapsedTime--;
		return p_offsetValue * (p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime + 1) + p_startValue;
	}

	public static float easeInOutQuint(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing/2;
		if (p_elapsedTime < 1)
			return p_offsetValue/2 * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime + p_startValue;
		p_elapsedTime -= 2;
		// Mirrors the cubic in-out curve with a fifth power; the second half starts at c/2*(-1+2)
		// = c/2 and ends at c.
		return p_offsetValue/2.0f * (p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime * p_elapsedTime + 2) + p_startValue;
	}

	
	//////////////////////////////////////////////////////////////////////////////
	//
	// SINUSOIDAL TWEENING
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float easeInSine(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// Equivalent to c*(1 - cos(t/d·π/2))+b, which is 0 at the start and c at the end since
		// cos(π/2) = 0.
		return -p_offsetValue * Mathf.Cos(p_elapsedTime / p_timeToMakeEasing * (Mathf.PI/2)) + p_offsetValue + p_startValue;
	}

	public static float easeOutSine(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		return p_offsetValue * Mathf.Sin(p_elapsedTime / p_timeToMakeEasing * (Mathf.PI/2)) + p_startValue;
	}

	public static float easeInOutSine(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// cos moves from 1 to -1 over the whole duration, so (cos-1)*(-c/2) runs from 0 to c.
		return -p_offsetValue/2 * (Mathf.Cos(Mathf.PI*p_elapsedTime/p_timeToMakeEasing) - 1) + p_startValue;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	//
	// EXPONENTIAL TWEENING
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float easeInExpo(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// Never equals b exactly at t = 0: it gives c*2^-10, e.g. c = 100 leaves b + about 0.098.
		return p_offsetValue * Mathf.Pow(2, 10 * (p_elapsedTime / p_timeToMakeEasing - 1)) + p_startValue;
	}

	public static float easeOutExpo(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// At t = d this gives c*(1 - 1/1024), so the end value falls just short of b + c.
		return p_offsetValue * (-Mathf.Pow(2, -10 * p_elapsedTime / p_timeToMakeEasing) + 1) + p_startValue;
	}

	public static float easeInOutExpo(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing/2;
		// Like the one-sided curves, the first half starts about c/2048 above b and the second
		// half ends about c/2048 below b + c.
		if (p_elapsedTime < 1)
			return p_offsetValue/2 * Mathf.Pow(2, 10 * (p_elapsedTime - 1)) + p_startValue;
		p_elapsedTime--;
		return p_offsetValue/2 * (-Mathf.Pow(2, -10 * p_elapsedTime) + 2) + p_startValue;
	}

	//////////////////////////////////////////////////////////////////////////////
	//
	// CIRCULAR TWEENING
	//
	/////////////////////////////////////////////////////////////////////////////
	public static float easeInCirc(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		// For |t| > 1 after normalizing, Mathf.Sqrt gets a negative argument and returns NaN, so
		// times past d do not extrapolate here.
		return -p_offsetValue * (Mathf.Sqrt(1 - p_elapsedTime * p_elapsedTime) - 1) + p_startValue;
	}

	public static float easeOutCirc(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		p_elapsedTime /= p_timeToMakeEasing;
		p_elapsedTime--;
		// After the shift t runs -1..0, so sqrt(1 - t²) rises from 0 to 1.
		return p_offsetValue * Mathf.Sqrt(1 - p_elapsedTime * p_elapsedTime) + p_startValue;
	}

	public static float easeInOutCirc(float p_elapsedTime, float p_startValue, float p_offsetValue, float p_timeToMakeEasing)
	{
		// Each half traces a quarter circle: the first reaches c/2 at the midpoint, and after
		// shifting by 2 the second runs from c/2 to c.
		p_elapsedTime /= p_timeToMakeEasing/2;
		if (p_elapsedTime < 1)
			return -p_offsetValue/2 * (Mathf.Sqrt(1 - p_elapsedTime * p_elapsedTime) - 1) + p_startValue;
		p_elapsedTime -= 2;
		return p_offsetValue/2 * (Mathf.Sqrt(1 - p_elapsedTime * p_elapsedTime) + 1) + p_startValue;
	}
}
