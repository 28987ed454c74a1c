/// <summary>
/// Stores one line of dialogue: the speaker's sprite name and name, the text, and the id of the
/// following line, each read and written through a property. The constructor turns an empty or
/// literal "null" next id into a real null, so NextId only needs a null test; the setter does no
/// such conversion.
/// </summary>
public class ConversationData{

    private string sprite;
    private string name;
    private string text;
    private string next_text_id;

    public ConversationData(string sprite, string name, string text, string next_text_id)
	{
        this.sprite = sprite;
        this.name = name;
        this.text = text;
        this.next_text_id = next_text_id;
        if(this.next_text_id == string.Empty || this.next_text_id == "null")
        {
            this.next_text_id = null;
        }
    }

    public string SpriteName
    {
        get
        {
            return sprite;
        }
        set
        {
            sprite = value;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;
        }
    }

    public string NextId
    {
        get
        {
            return next_text_id;
        }
        set
        {
            next_text_id = value;
        }
    }
}
