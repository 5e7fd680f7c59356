/*
 * A bullet type that adds nothing to Bullet and passes its game and owner through.
 */
namespace Logic
{
    class FireBottle : Bullet
    {
        public FireBottle(LogicGame game, MapObj owner)
            : base(game, owner)
        {
        }
    }
}
