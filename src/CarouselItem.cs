using UnityEngine;

/*
@brief Used by the carousel to sort the textures by z.
*/
public class CarouselItem : System.IComparable< CarouselItem > {
	
	public Texture texture;
	public string identifier;
	public Rect lastRect;
	public float lastZ;
	
	public CarouselItem(Texture p_texture, string p_identifier) {
		texture = p_texture;
		identifier = p_identifier;
		lastRect = new Rect();
		lastZ = 0.0f;
	}
	
	int System.IComparable< CarouselItem >.CompareTo(CarouselItem other) {
		float d = lastZ - other.lastZ;
		
		if(d < 0)return -1;
		if(d > 0)return 1;
		return 0;
	}
}
