/// <summary>
/// Displays a titled message with a picture. _OnAwake caches the sprite and name label, and it must
/// run before SetPictureMessage, which sets the name, the text and the sprite.
/// </summary>
public class ContainerPictureMessage : ContainerSimpleMessage {
  protected UISprite        _face;
  protected UILabel         _name;

  public ContainerPictureMessage ()
  {
  }

  public override void _OnAwake()
  {
    base._OnAwake();
    _face  = transform.Find("Background/Sprite").GetComponent<UISprite>();
    _name  = transform.Find("TitleBg/Name").GetComponent<UILabel>();
  }

  private void _SetPicture(string s)
  {
    _face.spriteName = s;
    // Resizes the sprite to its new image, so this must follow the spriteName change.
    _face.MakePixelPerfect();
  }

  public void SetMessage(string s, string picture)
  {
    _label.text = s;
    _SetPicture(picture);
  }

  protected void SetName(string s)
  {
    _name.text = s;
  }

  public void SetPictureMessage(string msg, string sprite, string name)  {
    SetName(name);
    SetMessage(msg, sprite);
  }

  public override void _OnBack() {}
}
