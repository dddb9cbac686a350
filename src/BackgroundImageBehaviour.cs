/*
 * Picks one background texture at random from the active theme whenever a theme-loaded message
 * arrives. Before each camera render it copies that texture onto the active render target, so
 * everything drawn afterwards sits in front of it. If no texture is set yet but the game grid
 * exists, it tries the pick again after one second.
 */
using System;
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class BackgroundImageBehaviour : MonoBehaviour, IMessageObserver {

    Texture texture1;

    void IMessageObserver.OnMessage( IMessage p_msg ) {
        System.Type type = p_msg.GetType( );
        if ( type == typeof( MessageThemeLoaded ) ) {
            OnAssignThemeToObjects( );
        }
    }

    // Use this for initialization
    void Awake( ) {
        MessageDispatcher.Instance.attachObserver( this, typeof( MessageThemeLoaded ) );
    }
    // Use this for initialization
    void Start( ) {

    }

    // Update is called once per frame
    void Update( ) {

    }

    void OnAssignThemeToObjects( ) {
        int l_backgroundImageCount;
        if ( ThemeManager.Instance.GetIntValue( ThemeStructure.BACKGROUND_IMAGES_COUNT, out l_backgroundImageCount ) ) {
            // The image suffix is GetRandom's result plus one, so a result of 0 selects the
            // texture named with the prefix followed by "1".
            int l_randomNumber = GlobalUtils.GetRandom( 0, l_backgroundImageCount ) + 1;
            string l_imageNumber = l_randomNumber.ToString();
            texture1 = ThemeManager.Instance.GetThemeTexture( ThemeStructure.BACKGROUND_IMAGE_PREFIX + l_imageNumber );
        }
    }
    public void OnPreRender( ) {
        if ( texture1 != null ) {
            Graphics.Blit( texture1, RenderTexture.active );
        } else if ( texture1 == null && MahjongManager.Instance != null && MahjongManager.Instance.mahjongGrid != null ) {
            StartCoroutine( delayedBackgroundLoading( ) );
        }
    }

    private IEnumerator delayedBackgroundLoading() {
        yield return new WaitForSeconds( 1f );
        OnAssignThemeToObjects( );
    }
}
