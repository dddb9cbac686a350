using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Facebook;


public class FacebookIntegration : MonoBehaviour 
{	
	private enum FBACTIONS
	{
		INIT,
		LOGIN,
		LOGOUT,	
		TELLAFRIEND,
		POSTTOWALL
	}

	private Action<string> errorCallback = null;
	private List<FBACTIONS> actionsToDo = new List<FBACTIONS>();
	private string lastResponse = string.Empty;

    private string _theme;
    private string _layout;
    private int _score = 0;
    private int _time = 0;
    private int _scoreRank=0, _timeRank=0;

    private bool isInit =false;
	
	/// <summary>
	/// Sets the error callback.
	/// </summary>
	/// <param name="p_errorCallback">P_error callback.</param>
	public void SetErrorCallback(Action<string> p_errorCallback)
	{
		this.errorCallback = p_errorCallback;
	}

	/// <summary>
	/// Shows the error.
	/// </summary>
	/// <param name="p_error">P_error.</param>
	public void ShowError(string p_error)
	{
		if (this.errorCallback != null)
		{
			this.errorCallback(p_error);
		}
	}

	public void SendFriendsInvitation()
	{
		this.actionsToDo.Add(FBACTIONS.INIT);
		this.actionsToDo.Add(FBACTIONS.LOGIN);
		this.actionsToDo.Add(FBACTIONS.TELLAFRIEND);
		this.DoActions();
	}

    /// <summary>
    /// Feed the facebook api with the performance of a level from a theme.
    /// </summary>
    /// <param name="p_theme"> The theme name: theme_mmmooo_ddmmyyyy </param>
    /// <param name="p_layout"> The layout number: l01 ... l10 </param>
    /// <param name="p_score"> The score (time form mahjong minigames) </param>
    /// <param name="p_scoreRank"> The rank position from score </param>
    /// <param name="p_time"> The time (time form mahjong minigames) </param>
    /// <param name="p_timeRank"> The rank position from time value</param>
    public void Feed(string p_theme,string p_layout,int p_score,int p_scoreRank, int p_time,int p_timeRank)
	{
        Debug.Log("Facebook: Call of feed function with theme, layout and ranks parameterss");
        this._theme = p_theme;
        this._layout = p_layout;
        this._score = p_score;
        this._scoreRank = p_scoreRank;
        this._time = p_time;
        this._timeRank = p_timeRank;
        

		this.actionsToDo.Add(FBACTIONS.INIT);		
		this.actionsToDo.Add(FBACTIONS.LOGIN);
		this.actionsToDo.Add(FBACTIONS.POSTTOWALL);
		this.DoActions();
	}
	
	/// <summary>
	/// Do the action from queue actions
	/// </summary>
	private void DoActions()
	{
	
		if (this.actionsToDo.Count > 0)
		{
			FBACTIONS _action = this.actionsToDo.ElementAt(0);
			this.actionsToDo.RemoveAt(0);

			switch (_action) 
			{
				case FBACTIONS.INIT: 
                    Debug.Log("Facebook: Init");
                    this.Init();
				break;
				case FBACTIONS.LOGIN:
                    Debug.Log("Facebook: Login");
                    this.Login();
				break;
				case FBACTIONS.LOGOUT:
                    Debug.Log("Facebook: Logout");
                    this.Logout();
				break;
				case FBACTIONS.TELLAFRIEND:
                    Debug.Log("Facebook: Tell A Friend");
                    this.CallFBFeedTellAFriend();
				break;	
				case FBACTIONS.POSTTOWALL:
                    Debug.Log("Facebook: Feed");
                    this.CallFBFeedPerformance();
				break;					
			}
		}
	}
	
	/// <summary>
	/// Inits Facebook
	/// </summary>
	private void Init()
	{
        if (this.isInit == false)
        {
            FB.Init(this.OnInitComplete, this.OnHideUnity, null);
        }
        else
        {
            this.DoActions();
        }
	}
	
	/// <summary>
	/// On comple init
	/// </summary>
	private void OnInitComplete()
	{
        string logMessage = string.Format("FB.Init completed: Is user logged in? {0}", FB.IsLoggedIn);
	    UnityEngine.Debug.Log(logMessage);
        this.isInit = true;
        this.DoActions();
	}
	
	/// <summary>
	/// On hide Unity
	/// </summary>
	/// <param name="p_isGameShown">If set to <c>true</c> is game shown.</param>
	private void OnHideUnity(bool p_isGameShown)
	{			
        UnityEngine.Debug.Log("Is game showing? " + p_isGameShown);
	}
	
	/// <summary>
	/// Login to facebook api to perform actions
	/// </summary>
	private void Login()
	{	
		if (!FB.IsLoggedIn)
		{
			FB.Login("email,publish_actions",this.LoginCallback);
		}
		else
		{
			this.DoActions();
		}
	}
	
	/// <summary>
	/// Login callback
	/// </summary>
	/// <param name="p_result">P_result.</param>
	private void LoginCallback(FBResult p_result)
	{		
		if (p_result.Error != null)
		{
			this.lastResponse = "Error Response:\n" + p_result.Error;
			this.actionsToDo.Clear();
			ShowError(p_result.Error);
		}
		else if (!FB.IsLoggedIn)
		{
			this.lastResponse = "Login cancelled by Player";
			this.actionsToDo.Clear();
		}
		else
		{
            this.lastResponse = "Login was successful!";
			this.DoActions();
		}
	}
	
	/// <summary>
	/// Logout this instance.
	/// </summary>
	private void Logout()
	{
		FB.Logout();
		this.DoActions();
	}
	
	

	/// <summary>
	/// Calls the app request as friend selector.
	/// </summary>
	private void CallAppRequestAsFriendSelector()
	{
		string _title = Localization.instance.Get("facebook.tellafriend.title");
		string _message = Localization.instance.Get("facebook.tellafriend.message");
		
		FB.AppRequest(
			_message,                       //message
			null,                    		//to
			string.Empty,                   //filters
			null,                           //excludeIds
			null,                           //maxRecipients
			string.Empty,                   //data
			_title,                         //title
			this.Callback
		);
	}
	
	/// <summary>
	/// Calls the FB feed  To tell a friend.
	/// </summary>
	private void CallFBFeedTellAFriend()
	{
        string _description = Localization.instance.Get("facebook.posttowall.tellAFriend.description");
        string _pageName = "Mahjong Tile Hall";
        this.InnerCallFBFeed(_description, _pageName, "http://www.tile-hall.example", "MahjongTellF");
    }

    /// <summary>
    /// Calls the FB feed  To show performance.
    /// </summary>
    private void CallFBFeedPerformance()
	{
        string _description = string.Format(Localization.instance.Get("facebook.posttowall.performance.description"),
                                            this._theme.ToUpper(),
                                            this._layout.ToUpper(),
                                            GlobalUtils.ConvertScore(this._score),
                                            GlobalUtils.ConvertToMinutesSeconds((float)this._time),
                                            GlobalUtils.ConvertScore(this._scoreRank),
                                            GlobalUtils.ConvertScore(this._timeRank));

        string _caption = Localization.instance.Get("facebook.posttowall.performance.caption");
        this.InnerCallFBFeed(_description, "Tile Hall", _caption, "MahjongScore");
    }

    private void InnerCallFBFeed(string p_description, string p_linkName, string p_linkCaption, string p_categoryTag)
    {
        var external_domain_page_url = "https://www.facebook.com/mahjongtilehall";

        var _pic = "http://www.tile-hall.example/images/_mahjong/facebook/facebook-feed-icon-200x200.jpg";

        var _to = string.Empty;
        var _from = string.Empty;
        var _linkName = string.Empty;
        var _capts = string.Empty;

        FB.Feed(
            _to,                            //to
            external_domain_page_url,       //link
            p_linkName,                     //linkName
            p_linkCaption,                  //linkCaption
            p_description,                  //linkDescription
            _pic,                           //picture
            _from,                          //mediaSource
            _linkName,                      //actionName
            _capts,                         //actionLink
            p_categoryTag,                  //reference
            null,                           //properties
            this.Callback
        );
    }

    /// <summary>
    /// Callback
    /// </summary>
    /// <param name="p_result"></param>
    private void Callback(FBResult p_result)
	{		
		if (!string.IsNullOrEmpty(p_result.Error))
		{
			this.lastResponse = "Error Response:\n" + p_result.Error;
			ShowError(p_result.Error);
        }
        else
		{
            this.lastResponse = "Success Response:\n" + p_result.Text;
        }
	}
	
	/// <summary>
	/// Takes the screenshot.
	/// </summary>
	/// <returns>The screenshot.</returns>
	private IEnumerator TakeScreenshot()
	{
		yield return new WaitForEndOfFrame();
		
		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] screenshot = tex.EncodeToPNG();
	
		var wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "InteractiveConsole.png");
		wwwForm.AddField("message", "herp derp.  I did a thing!  Did I do this right?");
		
		FB.API("me/photos", HttpMethod.POST, this.Callback, wwwForm);
	}
}
