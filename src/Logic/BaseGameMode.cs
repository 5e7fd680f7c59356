/*
 * Abstract base for a game mode, bound to one LogicGame; subclasses must supply setup, per-frame
 * update and result calculation, and may override join, survivor death and survivor damage
 * callbacks, which do nothing by default.
 */
namespace Logic
{
    abstract class BaseGameMode
    {
        protected LogicGame mGame;

        protected BaseGameMode(LogicGame game)
        {
            mGame = game;
        }

        public abstract void Init();

        public abstract void Update();

        public abstract void CalcGameResult();

        public abstract bool CalcActorResult(IActor actor);

        //回调
        public virtual void OnPlayerJoin(Actor.PlayerCtrl player) { }
        public virtual void OnSurvivorDead(Survivor survivor) { }
        public virtual void OnSurvivorDamage(Survivor survivor) { }
    }
}
