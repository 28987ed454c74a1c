// Stand-in for NGUI's TweenAlpha: a tween of a widget's alpha (src/ only names the type, in fields it never sets).
public class TweenAlpha : UITweener
{
	protected override void OnUpdate(float factor)
	{
	}
}
