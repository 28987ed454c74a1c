/*
 * Forwards screen fade requests to the AutostretchNgui component on the child named "Darken",
 * found once in Awake. Each public method makes one call on it, passing any callback through
 * unchanged.
 */
using UnityEngine;

public class TransitionController : MonoBehaviour
{
    private AutostretchNgui _hackySprite;

    private void Awake()
    {
        // Transform.Find returns null when no child has that name, so this line throws if the
        // child is missing.
        _hackySprite = transform.Find("Darken").GetComponent<AutostretchNgui>();
    }

    public void ShowBlack()
    {
        _hackySprite.OneAlpha();
    }

    public void DoFadeTransition(VoidCallback cb)
    {
        _hackySprite.DoFadeTransition(cb);
    }

    public void DoFadeTransition2(VoidCallback cb)
    {
        _hackySprite.DoFadeTransition2(cb);
    }

    public void DoFadeTransition3(VoidCallback cb)
    {
        _hackySprite.DoFadeTransition3(cb);
    }

    public void DoFadeTransitionGameOver(VoidCallback cb)
    {
        _hackySprite.DoFadeTransitionGameOver(cb);
    }

    public void DoFadeTransitionGameOver2(VoidCallback cb)
    {
        _hackySprite.DoFadeTransitionGameOver2(cb);
    }

    public void ZeroAlpha()
    {
        _hackySprite.ZeroAlpha();
    }
}
