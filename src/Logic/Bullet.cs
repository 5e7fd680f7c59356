/*
 * Simulates an actor's projectile frame by frame. A bullet is readied with Prepare, launched with
 * Fire, and moved by Update only while in Fire status, using the physics move, per-frame gravity
 * and ground and ceiling checks. Flight ends on a timeout, a collision, the floor or the ceiling,
 * and each end calls OnHit, which applies config-driven buffs and damage to a direct target,
 * explodes over nearby survivors, raises events and removes the bullet from the game.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
    class Bullet : MapObj, IBullet
    {
        /// <summary>
        /// Guards AddObject so Prepare and Fire together add the bullet to the game only once.
        /// </summary>
        private Boolean mIsAdd;
        private ConfigBulletLine mCfg;
        private bool mMove;
        private double startTime;
        private double mGravity;
        private double mYSpeed;
        private double mMoveSpeed;

        public Actor mOwner;
        public BulletStatus Status { get { return mStatus; } }
        private MapObj mCollideObj;
        protected BulletStatus mStatus;
        //子弹配置
        public ConfigBulletLine Cfg
        {
            get { return mCfg; }
        }
        public Bullet(LogicGame game, MapObj owner) : base(game)
        {
            mOwner = owner as Actor;
        }
        public IActor Owner { get { return mOwner; } }
        /// <summary>
        /// Places the bullet on its owner in Prepare status; Update does not move it until Fire.
        /// </summary>
        public void Prepare()
        {
            mStatus = BulletStatus.Prepare;
            SetPos(mOwner.Pos);
            if (!mIsAdd)
            {
                mGame.AddObject(this);
                mIsAdd = true;
            }
        }
        //发射
        public void Fire(V3 startPos, V3 dir)
        {
            mStatus = BulletStatus.Fire;
            // Both config values are divided by ten, gravity with its sign flipped so a positive
            // value pulls downward each frame.
            mGravity = Cfg.Gravity / -10;
            mMoveSpeed = Cfg.Speed / 10;
            mCollideObj = null;
            startTime = mGame.GameTime;
            // The config offset is turned from the bullet's local frame into world space along dir
            // before being added to the start point.
            mPos = startPos + Cfg.Offset.RotateLocalToParentApproximate(dir);
            mCurDir = dir;
            mCollider = new ColliderInfo();
            mCollider.UpdateCubePos(mPos, new V3(0.1, 0.1, 0.1), mCurDir);
            if (!mIsAdd)
            {
                mGame.AddObject(this);
                mIsAdd = true;
            }
            // Initial vertical speed is the direction's y share of the move speed; gravity changes
            // it each frame.
            mYSpeed = CurDir.y * mMoveSpeed;
            CastEvent(LogicGame.EventType.BulletThrow);
        }
        public void LoadCfg(string id)
        {
            mCfg = ConfigMgr.GetTextCfg<ConfigBullet>()[id];
        }
        public override void Update()
        {
            if (mStatus == BulletStatus.Fire)
            {
                UpdateMove();
            }
        }
        private void UpdateMove()
        {
            // Running past MaxTime ends the flight with no target, but OnHit still runs any
            // explosion.
            if (mGame.GameTime - startTime > Cfg.MaxTime)
            {
                mStatus = BulletStatus.Stop;
                OnHit(null);
                return;
            }
            V3 v = CurDir * mMoveSpeed;
            // BulletMove returns false on a collision and reports the struck object; only an Actor
            // counts as a direct hit, and CollideDropItem is dropped half a unit back along the
            // flight direction.
            if (!Game.Physics.BulletMove(ref mPos, v, this, out mCollideObj, mOwner.Collider))
            {
                mStatus = BulletStatus.Stop;
                if (!string.IsNullOrEmpty(Cfg.CollideDropItem))
                {
                    DropItem item = new DropItem(mOwner.Game, Cfg.CollideDropItem);
                    item.Born(mOwner, Pos + CurDir * -0.5);
                }
                OnHit(mCollideObj as Actor);
                return;
            }
            else
            {
                // Gravity is applied before the vertical step: from 0.5 with gravity -0.25 the
                // bullet rises 0.25, then reaches 0 and takes the falling branch, which checks
                // against the ground.
                mYSpeed += mGravity;
                if (mYSpeed <= 0)
                {
                    double groungHeight = Game.Physics.GetGroundHeight(mPos, 0);
                    mPos.y += mYSpeed;
                    if (mPos.y <= groungHeight)
                    {
                        mPos.y = groungHeight;
                        mYSpeed = 0;
                        mStatus = BulletStatus.Stop;
                        OnHit(null);
                        return;
                    }
                }
                else
                {
                    // The ceiling is probed from the bullet's top, its position plus
                    // SizeForBuilding, and on contact the bullet is set so that top touches the
                    // ceiling.
                    V3 tempPos = mPos;
                    tempPos.y += mCfg.SizeForBuilding;
                    double ceilingHeight = Game.Physics.GetCeilingHeight(tempPos);
                    mPos.y += mYSpeed;
                    if (mPos.y + mCfg.SizeForBuilding >= ceilingHeight)
                    {
                        mPos.y = ceilingHeight - mCfg.SizeForBuilding;
                        mYSpeed = 0;
                        mStatus = BulletStatus.Stop;
                        OnHit(null);
                        return;
                    }
                }
            }

            // The collider follows the bullet only while it keeps flying.
            mCollider.UpdateCubePos(mPos, new V3(0.1, 0.1, 0.1), mCurDir);
        }

        //  碰撞到活着的对象
        private void OnHit(Actor collideObj)
        {
            if (!string.IsNullOrEmpty(Cfg.HitEffect))
            {
                CastEvent(LogicGame.EventType.BulletHit, UnionParam.Ctor(Cfg));
            }
            //目标Buff
            if (collideObj != null)
            {
                for (int i = 0; Cfg.HitBuffs != null && i < Cfg.HitBuffs.Length; i++)
                {
                    // param2 is multiplied by LogicConst.FPS to give the duration passed to
                    // AddBuff.
                    collideObj.AddBuff(mOwner, (int)Cfg.HitBuffs[i].param1, (int)(Cfg.HitBuffs[i].param2 * LogicConst.FPS), null);
                }
                // Only survivors take damage; the behavior score and AttackSuccess auto-cast
                // follow a successful hit, while an axeLight bullet counts the hit either way.
                if (Cfg.HitDamage && collideObj is Survivor)
                {
                    bool success = (collideObj as Survivor).OnDamage(mOwner as Killer);
                    if (success)
                    {
                        mOwner.OnBehaviorDone(BehaviourScore.Damage);
                        mOwner.TriggerAutoCast(Logic.Actor.AutoCastType.AttackSuccess, collideObj);
                    }
                    if (mCfg.Id.Contains("axeLight"))
                    {
                        (mOwner as Killer).mKillerScore.axeLightHitSurvivorNum++;
                    }
                }
                mGame.CastEvent(LogicGame.EventType.BulletHit, collideObj, UnionParam.Ctor(Cfg));
            }
            //爆炸
            if (Cfg.ExploreRange > 0)
            {
                // Explosions reach only survivors in Normal or Injured status, and happen even
                // when nothing was hit directly.
                List<Survivor> survivors = Game.Physics.GetRangeSurvivors(mPos, Cfg.ExploreRange,
                    SurvivorStatus.Normal | SurvivorStatus.Injured);
                OnExplode(survivors);
            }
            mGame.RemoveObject(this);
        }

        //  爆炸触发，目标优先级 Survivor
        private void OnExplode(List<Survivor> list)
        { 
            if (!string.IsNullOrEmpty(Cfg.ExploreEffect))
            {
                CastEvent(LogicGame.EventType.BulletExplore, UnionParam.Ctor(Cfg));
            }
            bool isAttackSuccess = false;
            // Each survivor in range gets the explode buffs and, with ExploreDamage, one hit. The
            // behavior score is counted once per explosion, not per survivor.
            for (int i = 0; i < list.Count; i++)
            {
                Survivor survivor = list[i];
                for (int j = 0; Cfg.ExploreBuffs != null && j < Cfg.ExploreBuffs.Length; j++)
                {
                    survivor.AddBuff(mOwner, (int)Cfg.ExploreBuffs[j].param1, (int)(Cfg.ExploreBuffs[j].param2 * LogicConst.FPS), null);
                }
                if (Cfg.ExploreDamage)
                {
                    bool success = survivor.OnDamage(mOwner as Killer);
                    isAttackSuccess |= success;
                    if (success)
                    {
                        mOwner.TriggerAutoCast(Logic.Actor.AutoCastType.AttackSuccess, survivor);
                    }
                }
                // Killer score counters go up for each survivor in range, whether or not damage
                // landed.
                if (mCfg.Id.Contains("firebottle"))
                {
                    (mOwner as Killer).mKillerScore.fireBottleHitSurvivorNum++;
                }
                else if (mCfg.Id.Contains("axeLight"))
                {
                    (mOwner as Killer).mKillerScore.axeLightHitSurvivorNum++;
                }
                mGame.CastEvent(LogicGame.EventType.BulletExplore, survivor, UnionParam.Ctor(Cfg));
            }
            if (isAttackSuccess)
            {
                mOwner.OnBehaviorDone(BehaviourScore.Damage);
            }
        }
    }
}
