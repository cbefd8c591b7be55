/// <summary>
/// A SpriteMask whose maskSize is a rect of the sprite's texture, in 0..1 of its width and height,
/// given to the materials as "_TextureRect".
/// </summary>
public class SpriteTextureRectMask : SpriteMask
{
    protected override string MaskProperty
    {
        get { return "_TextureRect"; }
    }
}
