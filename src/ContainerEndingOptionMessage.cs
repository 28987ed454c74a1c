/*
 * End-of-game option message that adds a badge display to the base option dialog. Opening builds a
 * grid with one button for each Badge value except Not_Found; unlocked badges show their sprite
 * and a hover tooltip, and locked ones are disabled. The OK and Back buttons start disabled and
 * are only re-enabled once EnableNow has been called and 4.5 seconds have passed. SetBadge unlocks
 * a badge and shows it in the large badge sprite with sound and particles.
 */
using System.Collections;
using UnityEngine;

//--------------------------
// ContainerEndingOptionMessage

public class ContainerEndingOptionMessage : ContainerSimpleOptionMessage
{
    /// <summary>
    /// Prefab for each grid entry; it needs a "Sprite" child, a HoverScript and a UIButton.
    /// </summary>
    public GameObject BadgeButton;

    private UISprite _badgeSprite;
    private UIScrollView _scrollBadges;
    private UIGrid _gridBadges;

    public ContainerEndingOptionMessage()
    {
    }

    public override void _OnAwake()
    {
        // The badge references are set before base._OnAwake runs.
        _badgeSprite = transform.Find("Badge/Sprite").GetComponent<UISprite>();
        _scrollBadges = transform.Find("Panel_Badges").GetComponent<UIScrollView>();
        _gridBadges = _scrollBadges.transform.Find("Grid").GetComponent<UIGrid>();

        base._OnAwake();
    }

    public override void _OnOpen()
    {
        _PopulateBadges();
        // Both buttons stay disabled until EnableNow's coroutine finishes, so the dialog cannot be
        // dismissed before then.
        _okButton.isEnabled = false;
        _backButton.isEnabled = false;

        base._OnOpen();
    }

    private void _OnHoverBadge(string id)
    {
        string output = string.Format("^cfdcf{0}\n^cffff{1}", id, DataGlobals.Instance.GetBadgeDescription(Constants.GetBadgeEnum(id)));
        // No tooltip is shown for the badge already displayed in the large sprite, because its
        // sprite name matches the hovered id.
        if (_badgeSprite.spriteName != id)
        {
            GuiGlobals.Instance.Show2DTooltip(output, HelperGlobals.Instance.GetExtraCameraWorldPos());
        }
    }

    private void _OnHoverOutBadge(string id)
    {
        GuiGlobals.Instance.ForceHide2DTooltip();
    }

    private void _PopulateBadges()
    {
        HelperGlobals.Instance.DestroyAllChildren(_gridBadges.transform); // destroy previous badges

        GameObject badgeBtnObj;
        UISprite badgeBtnSprite;
        string badgeName;
        // Iterates every Badge enum value, so a new enum value gets a button automatically. The
        // enum name doubles as the sprite name and the hover id.
        foreach (Constants.Badge badgeType in System.Enum.GetValues(typeof(Constants.Badge)))
        {
            if (badgeType == Constants.Badge.Not_Found)
            {
                continue;
            }
            badgeName = badgeType.ToString();
            HelperGlobals.Instance.SendMessage("Badge: " + badgeName, Constants.DebugType.Message);
            badgeBtnObj = NGUITools.AddChild(_gridBadges.gameObject, BadgeButton);
            badgeBtnSprite = badgeBtnObj.transform.Find("Sprite").GetComponent<UISprite>();
            // Only unlocked badges get a sprite and hover callbacks; locked ones keep the prefab's
            // default look and are disabled.
            if (PlayerGlobals.Instance.IsBadgeUnlocked(badgeType))
            {
                badgeBtnSprite.spriteName = badgeName;
                badgeBtnSprite.MakePixelPerfect();
                badgeBtnObj.GetComponent<HoverScript>().SetHoverCallbacks(badgeName, _OnHoverBadge, _OnHoverOutBadge);
                badgeBtnObj.GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                badgeBtnObj.GetComponent<UIButton>().isEnabled = false;
            }
        }
        _scrollBadges.ResetPosition();
        // The grid is flagged to reposition instead of being repositioned immediately.
        _gridBadges.repositionNow = true;
    }

    // Called from GUI, initialize badge sprite
    public void SetBadge(Constants.Badge badgeType)
    {
        GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE3);
        // The badge is recorded as unlocked before being displayed.
        PlayerGlobals.Instance.UnlockNewBadge(badgeType);
        _badgeSprite.spriteName = Constants.GetBadgeString(badgeType);
        _badgeSprite.MakePixelPerfect();
        GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.BadgeEffect, _badgeSprite.transform.parent);
    }

    public void EnableNow()
    {
        StartCoroutine(JustWaitPlz());
    }

    /// <summary>
    /// Waits 4.5 seconds, then enables both dialog buttons.
    /// </summary>
    private IEnumerator JustWaitPlz()
    {
        yield return new WaitForSeconds(4.5f);
        _okButton.isEnabled = true;
        _backButton.isEnabled = true;
    }
}
