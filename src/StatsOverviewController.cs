/*
 * Fills the player's profile panel with a localized headline, a rank title and experience progress
 * from the shared user data, and a profile picture loaded from the player's Facebook image URL.
 * Init sets the texts and starts the picture load only if the object is active; OnEnable starts it
 * later if it was skipped or did not finish. A downloaded texture is cached in the shared resource
 * holder and turned into a sprite that replaces the default portrait. OnDestroy disposes an
 * unfinished download and destroys the sprite's collection object.
 */
using UnityEngine;
using System.Collections;

public class StatsOverviewController : MonoBehaviour
{
    public tk2dTextMesh textHeadline;
	public tk2dSprite defaultPortrait;
	tk2dSprite spriteProfile;
	string linkProfilePic;
    public tk2dTextMesh textRankDescription;
    public tk2dTextMesh textExperiencePoints;
	public tk2dUIProgressBar pbRank;
	public tk2dTextMesh textFriendInvite;
	private WWW www;
    
    public static StatsOverviewController current
	{
		get
		{
			// Searches the scene on every access and returns null when no instance exists.
			return FindObjectOfType(typeof(StatsOverviewController)) as StatsOverviewController;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
    
    void OnEnable()
	{
		if(linkProfilePic!=null)
		{
			// Init skips the load while the object is inactive, so it is started here once the
			// panel is shown; once a sprite exists, nothing reloads.
			if(spriteProfile==null) // Load picture again
				StartCoroutine(LoadProfilePicture(linkProfilePic));
		}
	}
    
    public void Init()
    {
        textHeadline.text = SWHelper.GetLocalizedString("Profile");
		SWHelper.AdjustHorizontalTextSize(textHeadline,4.0f); 
		textFriendInvite.text = SWHelper.GetLocalizedString("Friend Invite");
        UpdateRankProgress();
		
		linkProfilePic = SWUserData.shared.FacebookProfileImageUrl;
		if(gameObject.activeInHierarchy && linkProfilePic != null)
		StartCoroutine(LoadProfilePicture(linkProfilePic));

    }
    
    public static void UpdateCurrentView()
    {
        StatsOverviewController currentView=StatsOverviewController.current;
        if(currentView!=null)
        {
            currentView.UpdateRankProgress();
        }
    }
    
    public void UpdateRankProgress()
    {
        int level = SWUserData.shared.UserLevel;
        // The title key is built from the level number, e.g. level 7 looks up titleUserRank_7,
        // with the key itself as the fallback text.
        string title = Lang.GetText(SWGM.constants.LocDefault, "titleUserRank_"+level, "titleUserRank_"+level);
        Hashtable htValues = new Hashtable();
        htValues.Add("#val#",string.Empty+level);
        htValues.Add("#title#",title);
        textRankDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString("rank_description",htValues);
        
        // A negative next-level threshold gives a full bar and hides the experience text.
        // Otherwise both are relative to the last level: with last 100, next 300 and current 150,
        // the text reads 50 / 200 and the bar is 0.25.
        if(SWUserData.shared.ExperienceForNextLevel<0)
        {
            pbRank.Value = 1.0f;
            textExperiencePoints.gameObject.SetActive(false);
        }
        else
        {
            textExperiencePoints.text = (SWUserData.shared.Experience - SWUserData.shared.ExperienceForLastLevel) + " / " + (SWUserData.shared.ExperienceForNextLevel - SWUserData.shared.ExperienceForLastLevel);
            pbRank.Value = (float)(SWUserData.shared.Experience-SWUserData.shared.ExperienceForLastLevel) / (float)(SWUserData.shared.ExperienceForNextLevel - SWUserData.shared.ExperienceForLastLevel);
        }
        
		SWDebug.Log("Rank Button Updated!");
    }
	
	void ButtonShowUserDetails()
	{
		Window.OpenUserDetailsWindow(SWUserData.shared.userId);
	}
    
	IEnumerator LoadProfilePicture(string link)
	{
		ResourceHolder resHolder = ResourceHolder.sharedHolder;
		
		if(!string.IsNullOrEmpty(link) && spriteProfile == null)
		{
			// A texture already in the shared temporary container is reused without downloading.
			Texture tex = resHolder.GetTextureFromTemporaryContainer (link);
			WWW request = null;
			if(tex == null)
			{
				request = new WWW(link);
				www = request;
				yield return request;
				tex = request.texture;
				// Another load may have created the sprite while this download ran, so this result
				// is discarded. www is cleared only if it still points at this request, since a
				// newer load may have replaced it.
				if(spriteProfile != null)
				{
					if(www == request)
						www = null;
					request.Dispose();
					yield break;
				}
				resHolder.AddTextureToTemporaryContainer(tex,link);
			}
		
			// The sprite is centred on the texture, parented beside the default portrait and
			// placed 0.1 in front of it on z.
			GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex, tk2dSpriteCollectionSize.Explicit(10.0f,640.0f), new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width*0.5f, tex.height*0.5f));
			go.transform.parent = defaultPortrait.transform.parent;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = new Vector3(0.0f,0.0f, -0.1f);

			spriteProfile = go.GetComponent<tk2dSprite>();
			defaultPortrait.gameObject.SetActive(false);
			
			if(request!=null)
			{
				if(www == request)
					www = null;
				request.Dispose();
			}
		}
	}
	
	void OnDestroy() // additionally destroy items that are not completely loaded
	{
		if(www!=null && www.isDone==false)
		{
			www.Dispose();
		}
		
		if(spriteProfile != null && spriteProfile.Collection != null)
		{
			// Destroys the profile sprite's collection object along with this panel.
			Destroy(spriteProfile.Collection.gameObject);
		}
	}
}
