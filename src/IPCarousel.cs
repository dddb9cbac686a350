/*
 * Lays out a list of textures on a tilted ring and draws them each frame with Unity's
 * immediate-mode GUI, animating the ring from the current item to a chosen one. RenderCarousel
 * must be called once per GUI frame with the elapsed time and pointer state. It advances the
 * transition, computes each item's rectangle and depth, and draws the items in sorted order with a
 * highlight behind the hovered one. A click on another item starts a new rotation. currentItem,
 * nextItem and transitionTime carry the animation between calls, and the carousel owns and
 * destroys the textures added to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class IPCarousel
{
	/// <summary>
	/// Index the ring is rotating towards; it equals currentItem whenever no transition is running,
	/// and that equality gates both hover highlighting and clicks.
	/// </summary>
	private int nextItem = 0;
	/// <summary>
	/// Seconds elapsed in the running transition; restarts from zero when a transition ends or a
	/// new one is requested.
	/// </summary>
	private float transitionTime = 0f;

	private List<CarouselItem> list = new List<CarouselItem>();
	/// <summary>
	/// Per-frame copy of list reordered for drawing; rebuilt on every RenderCarousel call, so
	/// nothing in it carries over between frames.
	/// </summary>
	private List<CarouselItem> listSorted = new List<CarouselItem>();

	public IPCarousel()
	{
		Reset();
	}

	public int currentItem { get; private set; }
	/// <summary>
	/// Returns null when the carousel is empty or currentItem is out of range.
	/// </summary>
	public CarouselItem GetSelectedCarouselItem()
	{
		CarouselItem selectedCarouselItem = null;
		if (list.Count > 0 && currentItem >= 0 && currentItem < list.Count)
		{
			selectedCarouselItem = list[currentItem];
		}
		return selectedCarouselItem;
	}
	
	public void AddItem(Texture p_texture, string p_identifier)
	{
		CarouselItem item = new CarouselItem(p_texture, p_identifier);
		list.Add(item);
    }
	
	/// <summary>
	/// Destroys every texture passed to AddItem, so callers must not keep using those textures
	/// after this or Reset.
	/// </summary>
	public void FreeMemory()
	{
		listSorted.Clear();

		foreach (CarouselItem item in list)
        {
            Object.Destroy(item.texture);
        }
        list.Clear();
	}
	
	public void Reset()
	{
		FreeMemory();		
		currentItem = 0;
		nextItem = 0;
		transitionTime = 0f;
	}
	
	public bool RenderCarousel(
		float p_viewportWidth, float p_viewportHeight,    
		float p_carouselCenterPointH, float p_carouselCenterPointV,
		float p_carouselRadius, float p_carouselInclination,
		float p_imageMaxHeight, float p_imageMinHeight,
		float p_zToStartScaling,
		float p_timeForAStep, float p_timeForOneMoreStep,
		Texture p_selectionImage, Rect p_selectionImageUVs,
		float p_deltaTimeInSeconds, Vector2 p_mousePosition, bool p_isMouseClick)
	{
		bool shouldKeepGoing = false;
		
		float cCarouselPositionH = p_viewportWidth * p_carouselCenterPointH;
		float cCarouselPositionV = p_viewportHeight * p_carouselCenterPointV;
		int cItemsCount = list.Count;
		// Max(1, ...) avoids dividing by zero for an empty list; with 8 items the step is 45
		// degrees.
		float cAngleBetweenItems = 360f / Mathf.Max(1, cItemsCount);		
		// Shortest distance around the ring: with 8 items, current 1 and next 7, the direct
		// distance 6 loses to 8 - 6 = 2.
		float itemsToGo = Mathf.Min(Mathf.Abs(nextItem - currentItem), cItemsCount - Mathf.Abs(nextItem - currentItem));
		// The first step takes p_timeForAStep and each further step adds p_timeForOneMoreStep; the
		// 0.001 floor keeps the easing divisor above zero.
		float transitionDuration = Mathf.Max(0.001f, p_timeForAStep + p_timeForOneMoreStep * Mathf.Max(0, itemsToGo - 1));

		transitionTime += p_deltaTimeInSeconds;
		// When the transition finishes, the ring snaps to the target and the clock restarts.
		if (transitionTime > transitionDuration)
		{
			transitionTime = 0f;
			currentItem = nextItem;
		}
		float transitionPosition = EasingCurves.easeInOutCirc(transitionTime, 0f, 1f, transitionDuration);
		
		Quaternion unityCarouselRotationStart = new Quaternion();
		unityCarouselRotationStart.eulerAngles = new Vector3(0f, 0f, 0f);
		Quaternion unityCarouselRotationEnd = new Quaternion();
		
		// Going the short way means rotating against index order once the direct distance exceeds
		// half the ring; for 1 to 7 of 8, 6 > 4, so rightwards becomes 7 < 1 (false) and the end
		// angle is +2 * 45 = 90 degrees.
		bool shouldRotateCounterClockwise = Mathf.Abs(nextItem - currentItem) > cItemsCount / 2;
		bool rightwards = shouldRotateCounterClockwise ? nextItem < currentItem : nextItem > currentItem;
		unityCarouselRotationEnd.eulerAngles = new Vector3(0f, cAngleBetweenItems * (itemsToGo * (rightwards ? -1f : 1f)), 0f);
		
		Quaternion unityCarouselInterpolatedRotation = Quaternion.Slerp(unityCarouselRotationStart, unityCarouselRotationEnd, transitionPosition);
		
		Vector3 unityCarouselBackwards = new Vector3(0, 0, -p_carouselRadius);
		
		Quaternion unityCarouselRotationForItem = new Quaternion();
		
		float imageMaxHeightInPixels = p_imageMaxHeight * p_viewportHeight;
		float imageMinHeightInPixels = p_imageMinHeight * p_viewportHeight;

		for (int i = 0; i < cItemsCount; ++i)
		{
			//calculate the position of the element
            unityCarouselRotationForItem.eulerAngles = new Vector3(0, (i - currentItem) * cAngleBetweenItems, 0);
			// Each item starts at radius distance on negative z, rotated by its offset from
			// currentItem; then the whole ring is turned by the eased transition rotation.
			Vector3 itemWorldPosition = unityCarouselRotationForItem * unityCarouselBackwards;
			itemWorldPosition = unityCarouselInterpolatedRotation * itemWorldPosition;
			
			//move the image to the carousel position inside the view
			itemWorldPosition += new Vector3(cCarouselPositionH, cCarouselPositionV, 0f);

			//scaling
			float carouselItemScale = Mathf.Abs((itemWorldPosition.z / p_carouselRadius) / 2 - 0.5f);			
			// The scale above maps depth to 0..1: z = -radius gives 1, z = +radius gives 0 and z =
			// 0 gives 0.5. The scaling threshold is clamped into the same range here.
			p_zToStartScaling = Mathf.Min(1, Mathf.Max(0, p_zToStartScaling));
			// Items below the threshold keep the minimum height, and height grows linearly above
			// it; threshold 0.5 and scale 0.75 give 0.5, halfway between min and max height.
			float scaleDelta = carouselItemScale < p_zToStartScaling ? 0f : (carouselItemScale - p_zToStartScaling) / (1 - p_zToStartScaling);
			float imageHeightInPixels = imageMinHeightInPixels + scaleDelta * (imageMaxHeightInPixels - imageMinHeightInPixels);
			
			//inclination
			float itemInclination = Mathf.Sin(p_carouselInclination * Mathf.PI / 180) * p_carouselRadius * carouselItemScale;
			
			// The vertical shift grows with the depth scale, which tilts the ring: an item at
			// scale 1 moves by sin(inclination) * radius and one at scale 0 does not move.
			itemWorldPosition += new Vector3(0f, itemInclination, 0f);
			
			// Square rect centred on the projected point, in GUI pixel coordinates.
			Rect r = new Rect(
				itemWorldPosition.x - imageHeightInPixels / 2,
				itemWorldPosition.y - imageHeightInPixels / 2,
				imageHeightInPixels,
				imageHeightInPixels
				);
						
			list[i].lastRect = r;
			list[i].lastZ = carouselItemScale;
		}

		listSorted.Clear();
		foreach(CarouselItem ci in list)
		{
			listSorted.Add(ci);
		}
		// The code below draws the sorted entries in order, so the last one ends up on top. The
		// hit test scans from the end so the topmost item under the pointer wins.
		listSorted.Sort();

		//render by order & resolve selection
		int intersectionIndex = -1;
		for (int j = listSorted.Count - 1; j >= 0; --j)
		{
			CarouselItem ci = listSorted[j];
			if (ci.lastRect.Contains(p_mousePosition))
			{
				intersectionIndex = j;
				break;
			}
		}
		for (int j = 0, count = listSorted.Count; j < count; ++j)
		{
			CarouselItem ci = listSorted[j];

			// Highlighting happens only while the ring is at rest. The frame grows by expandFactor
			// on each side: a 100-pixel item at 0.1 gets a 120-pixel frame shifted 10 pixels left
			// and up.
			if (currentItem == nextItem && j == intersectionIndex)
			{
				float expandFactor = j == count - 1 ? 0.1f : 0.05f;
				Rect expandedRect = ci.lastRect;
				expandedRect.x -= expandedRect.width * expandFactor;
				expandedRect.y -= expandedRect.height * expandFactor;
				expandedRect.width *= 1f + 2f * expandFactor;
				expandedRect.height *= 1f + 2f * expandFactor;
				GUI.DrawTextureWithTexCoords(expandedRect, p_selectionImage, p_selectionImageUVs);
			}
			GUI.DrawTexture(ci.lastRect, ci.texture);
		}
		
		// Clicks are ignored mid-transition. The hit item is matched in list by reference to get
		// its ring index, and clicking the current item starts nothing.
		if (p_isMouseClick && intersectionIndex >= 0 && currentItem == nextItem)
		{
			CarouselItem ci = listSorted[intersectionIndex];
			for (int i = 0, count = list.Count; i < count; ++i)
			{
				CarouselItem li = list[i];
				if (li == ci)
				{
					if (i != currentItem)
					{
						nextItem = i;
						transitionTime = 0f;
					}
					break;
				}
			}
		}

		// Returns true when the click lands in the last sorted item's rect, whether or not a
		// rotation was started.
		if (p_isMouseClick && listSorted.Count > 0)
		{
			Rect biggestRect = listSorted[listSorted.Count - 1].lastRect;
			if (biggestRect.Contains(p_mousePosition))
			{
				shouldKeepGoing = true;
			}
		}
		return shouldKeepGoing;
	}
	
}
