// Stand-in for UnityEngine.U2D: SpriteAtlas, whose GetSprite gives a blank sprite named as asked.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name)
        {
            Sprite spr = Sprite.Create(null, new Rect(0f, 0f, 0f, 0f), new Vector2(0.5f, 0.5f));
            spr.name = name;
            return spr;
        }
    }
}
