/*
 * Holds the Spine animations, sprites and text meshes that make up one participant entry, plus the
 * user id whose details window ButtonUserDetails opens.
 */
using UnityEngine;

public class AnimatedParticipantController : MonoBehaviour
{
    public SkeletonAnimation saCharacter;
    public SkeletonAnimation saMount;
    public SkeletonAnimation saRunningPet;
    public SkeletonAnimation saFlyingPet;
    public tk2dSprite shadowCharacter;
    public tk2dSprite shadowRunningPet;
    public tk2dTextMesh textName;
    public GameObject goBannerName;
    public tk2dSprite spriteRank;
    public tk2dTextMesh textScore;
    public tk2dSprite defaultPortrait;
    public tk2dTextMesh valuePoints;
    public bool isUser = false;
    public string userId;
    public WindowDailyLeagueFinishedContest parentWindow;

    void OnDestroy()
    {
        // Stops any Go tweens still animating this object or its rank sprite, so none keeps
        // running against a destroyed transform.
        Go.killAllTweensWithTarget(transform);
        Go.killAllTweensWithTarget(spriteRank.transform);
    }

    void ButtonUserDetails()
    {
        Window.OpenUserDetailsWindow(userId);
    }
}
