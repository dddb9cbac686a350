using UnityEngine;
using System;

public sealed class TexturesUtils
{
	public const TextureFormat TEXTURE_COMPRESSION_3D_RGB = TextureFormat.RGB24;
	public const TextureFormat TEXTURE_COMPRESSION_3D_RGBA = TextureFormat.ARGB32;
	
	public const TextureFormat TEXTURE_COMPRESSION_UI_RGBA = TextureFormat.ARGB32;
	
	public const bool IS_GENERATE_MIPMAPS = false;
	
	
	
	/**
	 * This method loads the content of a WWW into a texture
	 * 
	 * @param p_wwwip the WWWIP async helper
	 * @param p_destinationTexture the texture to load the content of the WWW / AssetBundle into 
	 * @return the modified texture
	 */
	public static Texture loadContentIntoTexture(WWWIP p_wwwip, Texture p_destinationTexture)
	{
		Texture l_toReturnTexture = p_destinationTexture;
		
		if(p_wwwip != null)
		{
			if(p_wwwip.assetBundle != null)
			{
				string l_imageName = p_wwwip.GetResourceNameForAssetBundle();

				if(p_wwwip.assetBundle.Contains(l_imageName))
				{
					l_toReturnTexture = p_wwwip.assetBundle.Load(l_imageName) as Texture2D;
				}
				else
				{
					Debug.LogError("loadContentIntoTexture failed because WWWIP.assetBundle doesn't contain resource: " + l_imageName);
				}
			}
			else if(p_wwwip.www != null)
			{
				if((p_wwwip.www.error == null) && (p_destinationTexture != null))
				{
					p_wwwip.www.LoadImageIntoTexture((Texture2D)p_destinationTexture);
				}
				else
				{
					Debug.LogError("loadContentIntoTexture failed with WWWIP.www error: " + p_wwwip.www.error);
				}
			}
			else
			{
				Debug.LogError("loadContentIntoTexture failed because WWWIP for " + p_wwwip.AjustedResourcePath + " doesn't contain a WWW or an AssetBundle.");
			}
		}
		else
		{
			Debug.LogError("loadContentIntoTexture failed because WWWIP is null");
		}
		
		if(l_toReturnTexture != null)
		{
			l_toReturnTexture.mipMapBias = -0.5f;// try to sharpen the plane
	
		   	l_toReturnTexture.filterMode = FilterMode.Trilinear;
		    l_toReturnTexture.wrapMode = TextureWrapMode.Clamp;
		} 
		
		return l_toReturnTexture;
	}
	
	
	
	/**
	 * This method will call Destroy(textureObject) on all textures which are currently
	 * piled up in memory that are not needed anymore. Don't forget to call Resources.UnloadUnusedAssets
	 * 
	 * @param p_delegate the delegate function, which has one parameter, the Texture2D and which returns a bool. This
	 * function should return a bool that indicates if this texture should be destroyed. If true is returned,
	 * then the texture is destroyed
	 */
	public static void freeUpTextureMemory(Func<Texture2D, bool> p_delegate)
	{
		UnityEngine.Object[] l_allTextures = UnityEngine.Object.FindObjectsOfType(typeof(Texture2D));
		
		for(int i = 0, LEN = l_allTextures.Length; i < LEN; i++)
		{
			Texture2D l_t2d = l_allTextures[i] as Texture2D;
			
			if(p_delegate(l_t2d))
			{
				UnityEngine.Object.Destroy(l_t2d);
			}
		}
		
		//free up unused textures
		Resources.UnloadUnusedAssets();
	}
}
