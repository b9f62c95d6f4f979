// Stand-in for EZ GUI's TextureAnim: a named animation of a packed sprite.
public class TextureAnim
{
	public string name;
}
