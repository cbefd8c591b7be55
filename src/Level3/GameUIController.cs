/*
 * Level 3 UI controller; its Awake only runs the base Awake.
 */
namespace Level3
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
