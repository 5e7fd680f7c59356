/*
 * Provides collision, movement and spatial queries for a scene made of static colliders, scene
 * items and actors. Static colliders and scene items are indexed in two quadtrees when the object
 * is built, while actors are scanned linearly from the caller's list. Movement sweeps a circle
 * across the horizontal plane against collider polygons that have vertical extents, and slides
 * along the first surface it hits. Line-of-sight tests, ground and ceiling height lookups, sector
 * and radius searches and interaction-area lookups share the same collider data. Most queries
 * reuse cached lists and parameter objects, so results are overwritten by the next call and none
 * of these methods may be re-entered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// Owns the spatial indexes and the scratch buffers that every query reuses. A returned list
    /// stays valid only until the next query that clears the same cache.
    /// </summary>
    class Physics
    {
        /// <summary>
        /// Queries with a radius above this value skip the quadtree, scan every item and accept any
        /// horizontal distance.
        /// </summary>
        const double MAX_RADIUS = 10000f;

        /// <summary>
        /// Indexes the static colliders passed to the constructor over fixed bounds. It is filled
        /// once and never changed here.
        /// </summary>
        SimpleQuadTree<ColliderInfo> mQuadTreeCollider;

        /// <summary>
        /// Full scene-item list, kept for queries whose radius exceeds MAX_RADIUS so they can scan
        /// every item instead of searching the tree.
        /// </summary>
        List<SceneItem> mSceneitemList;
        /// <summary>
        /// Indexes scene items by collider box, or by position when an item has no collider.
        /// Removed items stay in the tree and are filtered out by each query.
        /// </summary>
        SimpleQuadTree<SceneItem> mQuadTreeSceneItem;

        /// <summary>
        /// The caller's actor list, held by reference, so actors the owner adds or removes are seen
        /// without re-registration.
        /// </summary>
        List<Actor> mActorList;

        /// <summary>
        /// Pooled per-call sweep state for TryMove and TryBulletMove. The release callback clears
        /// minCld so a pooled object holds no collider reference.
        /// </summary>
        ObjectPool<_MoveParam> mParamPool = new ObjectPool<_MoveParam>(null, (moveParam) => { moveParam.minCld = null; }, null);

        /// <summary>
        /// Colliders to skip during the current sweep. Only the first _MoveParam.ignore entries are
        /// checked, and slot 0 is overwritten by each slide step and by BulletMove.
        /// </summary>
        ColliderInfo[] mMoveIgnore = new ColliderInfo[4];

        /// <summary>
        /// Single shared state object for IsConnected and TestIntersection. TestIntersection writes
        /// the intersection point into its pi field.
        /// </summary>
        _IntersectionParam mCacheParamObj;

        List<ColliderInfo> mCacheColliderList = new List<ColliderInfo>();
        List<SceneItem> mCacheSceneItemList = new List<SceneItem>();
        List<MapObj> mCacheMapObjList = new List<MapObj>();
        List<Survivor> mCacheSurvivorList = new List<Survivor>();

        /// <summary>
        /// Logs an error when no static colliders are supplied, but still builds both trees.
        /// </summary>
        public Physics(ColliderInfo[] staticColliders, List<SceneItem> sceneitemList, List<Actor> actorList)
        {
            if (staticColliders.Length == 0)
                LogicUtil.LogError("未找到场景静态碰撞数据");

            mQuadTreeCollider = new SimpleQuadTree<ColliderInfo>(new AABB(0.0, 0.0, 250.0, 250.0), 7);
            for (int i = 0; i < staticColliders.Length; i++)
            {
                var cld = staticColliders[i];
                mQuadTreeCollider.Add(staticColliders[i], new AABB(cld.min, cld.max));
            }

            mSceneitemList = sceneitemList;
            mQuadTreeSceneItem = new SimpleQuadTree<SceneItem>(new AABB(0.0, 0.0, 250.0, 250.0), 7);
            for (int i = 0; i < sceneitemList.Count; i++)
            {
                var sceneItem = sceneitemList[i];
                AddQuadTreeNode(sceneItem);
            }

            mActorList = actorList;
            mCacheParamObj = new _IntersectionParam();
        }

        /// <summary>
        /// An item with a collider is indexed by the collider's min/max box; otherwise it is
        /// indexed by a zero-size box at its position, so point queries can still find it.
        /// </summary>
        public void AddQuadTreeNode(SceneItem sceneItem)
        {
            if (sceneItem.Collider != null)
                mQuadTreeSceneItem.Add(sceneItem, new AABB(sceneItem.Collider.min, sceneItem.Collider.max));
            else
                mQuadTreeSceneItem.Add(sceneItem, new AABB(sceneItem.Pos));
        }

        /// <summary>
        /// Starts a sweep with the full delta as both step and slide direction, the whole step
        /// remaining (rest = 1), up to three retries or slides, and no ignored colliders. Only the
        /// horizontal part of delta is used.
        /// </summary>
        public bool Move(ref V3 pos, V3 delta, Actor self)
        {
            return TryMove(ref pos, delta, delta, 1.0, 3, self, 0);
        }

        /// <summary>
        /// Sweeps self's circle along step. If nothing blocks, pos advances by the full step. On a
        /// hit, pos moves to just before contact and the remaining fraction of direction is
        /// projected onto the hit surface's slide direction. rest is the fraction of the original
        /// move still unspent, and maxDeep limits how many retries and slides are allowed. Returns
        /// false when the move is refused without moving.
        /// </summary>
        bool TryMove(ref V3 pos, V2 step, V2 direction, double rest, int maxDeep, Actor self, int ignore)
        {
            if (step.IsZero)
                return false;

            var paramObj = mParamPool.Get();
            paramObj.minT = 1.0;
            paramObj.minL = V2.Zero;
            paramObj.pos = pos;
            paramObj.step = step;
            paramObj.ignore = ignore;
            paramObj.tmp = pos + step;

            // The swept box spans start to end, widened by the collider radius. Its bottom is
            // raised by STEP_HEIGHT, so colliders whose top is at or below that level are stepped
            // over. Its top reaches the actor's height.
            var min = pos;
            var max = pos + step;
            paramObj.tmpMin = new V3((min.x < max.x ? min.x : max.x) - self.Prop.ColliderRadius, (min.y < max.y ? min.y : max.y) + Actor.STEP_HEIGHT, (min.z < max.z ? min.z : max.z) - self.Prop.ColliderRadius);
            paramObj.tmpMax = new V3((min.x > max.x ? min.x : max.x) + self.Prop.ColliderRadius, (min.y > max.y ? min.y : max.y) + self.GetHeight(), (min.z > max.z ? min.z : max.z) + self.Prop.ColliderRadius);

            // The quadtree search box is one unit larger on every side than the exact swept box.
            // The per-collider box test below does the precise rejection.
            var range = new AABB(paramObj.tmpMin - V3.One, paramObj.tmpMax + V3.One);

            mCacheColliderList.Clear();
            mQuadTreeCollider.Find(range, mCacheColliderList);
            for (int i = 0; i < mCacheColliderList.Count; i++)
            {
                var cld = mCacheColliderList[i];
                if (cld == null || !cld.Enable)
                    continue;
                // The strict "<=" on max.y rejects a collider whose top sits exactly at step
                // height, so the actor can stand on it.
                if (cld.min.x > paramObj.tmpMax.x || cld.max.x < paramObj.tmpMin.x || cld.min.z > paramObj.tmpMax.z || cld.max.z < paramObj.tmpMin.z || cld.min.y > paramObj.tmpMax.y || cld.max.y <= paramObj.tmpMin.y)
                    continue;

                TryMoveCore(paramObj, cld, self);
            }

            mCacheSceneItemList.Clear();
            mQuadTreeSceneItem.Find(range, mCacheSceneItemList);
            for (int i = 0; i < mCacheSceneItemList.Count; i++)
            {
                var sceneItem = mCacheSceneItemList[i];
                var cld = sceneItem.Collider;
                if (cld == null || !cld.Enable || sceneItem.Removed)
                    continue;
                if (cld.min.x > paramObj.tmpMax.x || cld.max.x < paramObj.tmpMin.x || cld.min.z > paramObj.tmpMax.z || cld.max.z < paramObj.tmpMin.z || cld.min.y > paramObj.tmpMax.y || cld.max.y <= paramObj.tmpMin.y)
                    continue;

                TryMoveCore(paramObj, cld, self);
            }

            for (int i = 0; i < mActorList.Count; i++)
            {
                var actor = mActorList[i];
                var cld = actor.Collider;
                if (cld == null || !cld.Enable)
                    continue;
                if (cld.min.x > paramObj.tmpMax.x || cld.max.x < paramObj.tmpMin.x || cld.min.z > paramObj.tmpMax.z || cld.max.z < paramObj.tmpMin.z || cld.min.y > paramObj.tmpMax.y || cld.max.y <= paramObj.tmpMin.y)
                    continue;
                // The box test runs before the self check. Any actor, including self, must pass it
                // before being skipped here.
                if (actor == self || actor.Removed)
                    continue;
                // A survivor whose ColliderSwitch is zero or negative passes through killers.
                if (self.IsSurvivor && self.Prop.ColliderSwitch <= 0.0 && actor is Killer)
                    continue;

                TryMoveCore(paramObj, cld, self);
            }

            // No contact was found before the end of the step (minT stays 1), so the full step is
            // taken. Recursion happens only after all three loops finish, so clearing the shared
            // caches in the nested call is harmless.
            if (paramObj.minT >= 1.0)
            {
                pos = pos + step;
                mParamPool.Release(paramObj);
                return true;
            }

            // When the retry budget is used up, the step is refused and pos is left unchanged.
            if ((--maxDeep) < 0)
            {
                mParamPool.Release(paramObj);
                return false;
            }

            // A minT well below zero means the circle already overlaps the collider at the start.
            // For example, minT = -3 with rest = 0.5 gives -1.5, which takes this branch. The move
            // is retried with that collider ignored, but only while ignore slots remain and only
            // if the end point is farther from the collider's center than the start, so an
            // overlapping actor can move out but not deeper in.
            if (paramObj.minT * rest < -1.0)
            {
                if ((ignore) >= mMoveIgnore.Length)
                {
                    mParamPool.Release(paramObj);
                    return false;
                }

                var center = (V2)(paramObj.minCld.max + paramObj.minCld.min) * 0.5;
                var tmp = paramObj.tmp - center;
                if (tmp.MagnitudeSqr() <= (paramObj.pos - center).MagnitudeSqr())
                {
                    mParamPool.Release(paramObj);
                    return false;
                }
                mMoveIgnore[ignore] = paramObj.minCld;
                mParamPool.Release(paramObj);
                return TryMove(ref pos, step, direction, rest, maxDeep, self, ignore + 1);
            }

            // Backs off by a tiny amount before contact. Dividing by rest keeps the absolute gap
            // similar when the step is already a small leftover. Example: minT = 0.4 and rest = 1
            // moves pos by 0.4·step minus 1e-8·step. rest then becomes 0.6.
            pos = pos + step * (paramObj.minT - 1e-8 / rest);
            rest *= 1.0 - paramObj.minT;

            // Projects the original direction onto minL and scales it by the remaining fraction,
            // so the slide step equals (d·L/|L|²)·L·rest and does not depend on the length of
            // minL. The collider just hit goes into slot 0 and is ignored during the slide. The
            // result of the slide is ignored, and this call returns true because part of the move
            // already happened.
            var lend = direction.Dot(paramObj.minL) * rest / paramObj.minL.MagnitudeSqr();
            mMoveIgnore[0] = paramObj.minCld;
            TryMove(ref pos, paramObj.minL * lend, direction, rest, maxDeep, self, 1);

            mParamPool.Release(paramObj);
            return true;
        }

        /// <summary>
        /// Lowers param.minT to the earliest contact fraction between the swept circle and this
        /// collider, and records the slide direction and the collider. The mover's radius is added
        /// to the collider's own padding (addRadius), so the mover is treated as a point. Edge
        /// contacts are tried first. Vertex contacts are tested only if no edge span was crossed.
        /// </summary>
        void TryMoveCore(_MoveParam param, ColliderInfo cld, Actor self)
        {
            for (int i = 0; i < param.ignore; i++)
            {
                if (cld == mMoveIgnore[i])
                    return;
            }

            bool hit = false;

            var addRadius = cld.addRadius + self.Prop.ColliderRadius;
            int count = cld.points.Length;
            for (int i = 0; i < count; i++)
            {
                var normal = cld.normal[i];
                if (normal.IsZero)
                    continue;

                // Only edges the step moves against are tested, meaning the step has a component
                // opposite the edge's normal. Edges facing away or parallel to the step are
                // skipped.
                var inverseLineDotStep = -param.step.Dot(normal);
                if (inverseLineDotStep <= 0.0)
                    continue;

                // Shifts the edge outward along its normal by the combined radius. t is then the
                // distance from that shifted line divided by the approach per unit step, giving
                // the fraction of the step at which contact happens. A start already past the line
                // gives a negative t.
                var aimPoint = cld.points[i] + normal * addRadius;
                var br = param.pos - aimPoint;
                // lineK is where along the edge, measured from points[i], the contact happens.
                // Outside 0..len[i] the edge's extended line is crossed but not the edge itself.
                var lineK = param.step.Cross(br) / inverseLineDotStep;
                if (lineK < 0.0 || lineK > cld.len[i])
                    continue;

                hit = true;
                var t = normal.Dot(br) / inverseLineDotStep;
                if (t < param.minT)
                {
                    param.minT = t;
                    param.minL = normal.Normal();
                    param.minCld = cld;
                }
            }

            if (hit)
                return;

            // Vertex test: the first entry of the moving point into a circle of combined radius
            // around each vertex. The smaller root of the ray-circle equation gives that entry
            // fraction.
            double radiusSqr = addRadius * addRadius;
            double stepSqr = param.step.MagnitudeSqr();
            for (int i = 0; i < count; i++)
            {
                var point = cld.points[i];
                // Vertices farther than the radius from the whole start-to-end segment cannot be
                // reached during this step.
                if (SqDistPointSegment(param.pos, param.tmp, point) > radiusSqr)
                    continue;

                var ap = point - param.pos;
                var apXv = param.step.Cross(ap);
                // Negative or zero means the ray misses the circle or only touches it, so there is
                // no entry point.
                var sqrt = radiusSqr * stepSqr - apXv * apXv;
                if (sqrt <= 0.0)
                    continue;

                var t = (param.step.Dot(ap) - System.Math.Sqrt(sqrt)) / stepSqr;
                if (t < param.minT)
                {
                    param.minT = t;
                    // The slide direction comes from the vector from the vertex to the circle's
                    // center at contact.
                    param.minL = (param.pos + param.step * t - point).Normal();
                    param.minCld = cld;
                }
            }
        }

        /// <summary>
        /// Squared distance from c to segment a-b. It clamps the projection to the segment ends and
        /// otherwise subtracts the squared projection. Example: a = (0,0), b = (4,0), c = (1,3)
        /// gives e = 4, f = 16 and 10 - 16/16 = 9.
        /// </summary>
        double SqDistPointSegment(V2 a, V2 b, V2 c)
        {
            var ab = b - a;
            var ac = c - a;
            var bc = c - b;

            var e = ac.Dot(ab);
            if (e <= 0.0) return ac.Dot(ac);

            var f = ab.Dot(ab);
            if (e >= f) return bc.Dot(bc);
            return ac.Dot(ac) - e * e / f;
        }

        /// <summary>
        /// A collider passed in is placed in ignore slot 0 and skipped for this move.
        /// </summary>
        public bool BulletMove(ref V3 pos, V3 delta, Bullet self, out MapObj collideObj, ColliderInfo ingore1 = null)
        {
            if (ingore1 != null)
                mMoveIgnore[0] = ingore1;

            return TryBulletMove(ref pos, delta, self, out collideObj, ingore1 == null ? 0 : 1);
        }

        /// <summary>
        /// Sweeps a bullet's horizontal step against static colliders, then scene items, then
        /// actors. The first collider in each list's order that reports a hit ends the move, with
        /// pos placed at the contact fraction (clamped to at least 0). It returns false on any stop
        /// and true only when the full step is taken. collideObj is set only for scene-item and
        /// actor hits.
        /// </summary>
        bool TryBulletMove(ref V3 pos, V3 tmpStep, Bullet self, out MapObj collideObj, int ignore)
        {
            collideObj = null;

            var step = (V2)tmpStep;
            if (step.IsZero)
                return false;

            var paramObj = mParamPool.Get();
            paramObj.minT = 1.0;
            paramObj.minL = V2.Zero;
            paramObj.pos = pos;
            paramObj.step = step;
            paramObj.ignore = ignore;
            // The bullet's own collider box is stretched along each axis in the direction of the
            // 3D step, so the box covers the whole path including vertical movement.
            paramObj.tmpMin = self.Collider.min;
            paramObj.tmpMax = self.Collider.max;

            if (tmpStep.x >= 0.0)
                paramObj.tmpMax.x += tmpStep.x;
            else
                paramObj.tmpMin.x += tmpStep.x;

            if (tmpStep.y >= 0.0)
                paramObj.tmpMax.y += tmpStep.y;
            else
                paramObj.tmpMin.y += tmpStep.y;

            if (tmpStep.z >= 0.0)
                paramObj.tmpMax.z += tmpStep.z;
            else
                paramObj.tmpMin.z += tmpStep.z;

            // The query box is padded by three units on each side to leave room for the size
            // radius that TryBulletMoveCore adds.
            var range = new AABB(paramObj.tmpMin - V3.One * 3, paramObj.tmpMax + V3.One * 3);

            mCacheColliderList.Clear();
            mQuadTreeCollider.Find(range, mCacheColliderList);

            for (int i = 0; i < mCacheColliderList.Count; i++)
            {
                var cld = mCacheColliderList[i];
                if (TryBulletMoveCore(paramObj, cld, self.Cfg.SizeForBuilding))
                {
                    // Static hits stop 0.01 short on both horizontal axes, unlike scene-item and
                    // actor hits.
                    pos = pos + (step * Math.Max(paramObj.minT, 0.0) - new V2(0.01, 0.01));
                    mParamPool.Release(paramObj);
                    return false;
                }
            }

            mCacheSceneItemList.Clear();
            mQuadTreeSceneItem.Find(range, mCacheSceneItemList);
            for (int i = 0; i < mCacheSceneItemList.Count; i++)
            {
                var sceneItem = mCacheSceneItemList[i];
                if (sceneItem.Removed)
                    continue;
                if (TryBulletMoveCore(paramObj, sceneItem.Collider, self.Cfg.SizeForBuilding))
                {
                    pos = pos + step * Math.Max(paramObj.minT, 0.0);
                    collideObj = sceneItem;
                    mParamPool.Release(paramObj);
                    return false;
                }
            }

            for (int i = 0; i < mActorList.Count; i++)
            {
                var actor = mActorList[i];
                var cld = actor.Collider;

                if (actor.Removed)
                    continue;

                if (TryBulletMoveCore(paramObj, cld, self.Cfg.SizeForActor))
                {
                    pos = pos + step * Math.Max(paramObj.minT, 0.0);
                    collideObj = actor;
                    mParamPool.Release(paramObj);
                    return false;
                }
            }

            // Reaching this point with minT below 1 does not come from a hit in the loops above,
            // because each hit returns immediately.
            if (paramObj.minT >= 1.0)
            {
                pos = pos + step;
                mParamPool.Release(paramObj);
                return true;
            }

            pos = pos + step * Math.Max(paramObj.minT, 0.0);
            mParamPool.Release(paramObj);
            return false;
        }

        /// <summary>
        /// Collision test for one collider, using selfRadiu as the bullet's size. It returns true
        /// as soon as any edge's shifted line is crossed inside the edge's span, whatever the value
        /// of t. Otherwise it returns true only for a vertex contact whose entry fraction lies in
        /// 0..1 and improves minT.
        /// </summary>
        bool TryBulletMoveCore(_MoveParam param, ColliderInfo cld, double selfRadiu)
        {
            if (cld == null || !cld.Enable)
                return false;

            for (int i = 0; i < param.ignore; i++)
            {
                if (cld == mMoveIgnore[i])
                    return false;
            }

            // Box rejection, with the bullet's box widened by its size on every axis.
            if (cld.min.x > param.tmpMax.x + selfRadiu || cld.max.x < param.tmpMin.x - selfRadiu || cld.min.y > param.tmpMax.y + selfRadiu || cld.max.y <= param.tmpMin.y - selfRadiu || cld.min.z > param.tmpMax.z + selfRadiu || cld.max.z < param.tmpMin.z - selfRadiu)
                return false;

            bool hitPoint = false;

            var addRadius = cld.addRadius + selfRadiu;
            int count = cld.points.Length;
            for (int i = 0; i < count; i++)
            {
                var normal = cld.normal[i];
                if (normal.IsZero)
                    continue;

                var inverseLineDotStep = -param.step.Dot(normal);
                if (inverseLineDotStep <= 0.0)
                    continue;

                var aimPoint = cld.points[i] + normal * addRadius;
                var br = param.pos - aimPoint;
                var lineK = param.step.Cross(br) / inverseLineDotStep;
                if (lineK < 0.0 || lineK > cld.len[i])
                    continue;

                hitPoint = true;
                var t = normal.Dot(br) / inverseLineDotStep;
                if (t < param.minT)
                {
                    param.minT = t;
                    param.minL = normal.Normal();
                    param.minCld = cld;
                }
            }

            if (hitPoint)
                return true;

            var hitEdge = false;

            double radiusSqr = addRadius * addRadius;
            double stepSqr = param.step.MagnitudeSqr();
            for (int i = 0; i < count; i++)
            {
                var point = cld.points[i];

                var ap = point - param.pos;
                var apXv = param.step.Cross(ap);
                var sqrt = radiusSqr * stepSqr - apXv * apXv;
                if (sqrt <= 0.0)
                    continue;

                var t = (param.step.Dot(ap) - System.Math.Sqrt(sqrt)) / stepSqr;
                // Unlike the movement sweep, vertex contacts here must lie within this step.
                if (t >= 0.0 && t <= 1.0 && t < param.minT)
                {
                    hitEdge = true;
                    param.minT = t;
                    param.minL = (param.pos + param.step * t - point).Normal();
                    param.minCld = cld;
                }
            }
            return hitEdge;
        }

        /// <summary>
        /// Collects live survivors that match any bit of statusBit (none requested means all) and
        /// lie within ±2 height, the horizontal radius, and the horizontal cone around face. The
        /// cosine between the flattened face and the offset must be at least cosHalfRad; for
        /// example, 0.5 accepts 60° to either side. The result is the shared survivor cache.
        /// </summary>
        public List<Survivor> GetSectorSurvivors(V3 pos, V3 face, double cosHalfRad, double radius, SurvivorStatus statusBit = SurvivorStatus.None)
        {
            mCacheSurvivorList.Clear();
            for (int i = 0; i < mActorList.Count; i++)
            {
                var survivor = mActorList[i] as Survivor;
                if (survivor == null || survivor.Removed)
                    continue;
                if (statusBit != 0 && (survivor.Status & statusBit) == 0)
                    continue;

                var diff = survivor.Pos - pos;
                if (diff.y < -2 || diff.y > 2)
                    continue;
                
                diff.y = 0;
                face.y = 0;

                var diffSqr = diff.MagnitudeSqr();
                if (diffSqr > radius * radius)
                    continue;

                var value = V3.Dot(face, diff);
                var cos = value / (face.Magnitude() * diff.Magnitude());
                if (cos >= cosHalfRad)
                    mCacheSurvivorList.Add(survivor);
            }
            return mCacheSurvivorList;
        }

        /// <summary>
        /// The same ±2 height and horizontal cone test as GetSectorSurvivors, for a single target,
        /// with no distance limit.
        /// </summary>
        public bool InSector(Actor source, Actor target, double cosHalfRad)
        {
            var face = source.CurDir;
            var diff = target.Pos - source.Pos;
            if (diff.y < -2 || diff.y > 2)
                return false;

            diff.y = 0;
            face.y = 0;

            var value = V3.Dot(face, diff);
            var cos = value / (face.Magnitude() * diff.Magnitude());
            return cos >= cosHalfRad;
        }

        /// <summary>
        /// Returns the nearest live item of type T by horizontal distance within radius, and its
        /// squared distance. It returns null with minDisSqr = double.MaxValue when nothing
        /// qualifies. Ties keep the earlier item because the comparison is strict. The height limit
        /// of ±2 applies unless ignoreHeight is set.
        /// </summary>
        public T GetSceneItemAround<T>(V3 pos, double radius, bool ignoreHeight, out double minDisSqr) where T : SceneItem
        {
            minDisSqr = double.MaxValue;
            T result = null;
            List<SceneItem> itemList;
            if (radius > MAX_RADIUS)
            {
                itemList = mSceneitemList;
            }
            else
            {
                mCacheSceneItemList.Clear();
                // A cube of half-size radius around pos bounds the tree search. The exact circular
                // test follows in the loop.
                mQuadTreeSceneItem.Find(new AABB(pos - V3.One * radius, pos + V3.One * radius), mCacheSceneItemList);
                itemList = mCacheSceneItemList;
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                var item = itemList[i] as T;
                if (item == null || item.Removed)
                    continue;

                var diff = item.Pos - pos;
                if (!ignoreHeight && (diff.y < -2 || diff.y > 2))
                    continue;

                diff.y = 0;

                var distanceSqr = diff.MagnitudeSqr();
                if (distanceSqr > radius * radius)
                    continue;

                if (minDisSqr > distanceSqr)
                {
                    result = item;
                    minDisSqr = distanceSqr;
                }
            }
            return result;
        }

        /// <summary>
        /// Same nearest-match rule as GetSceneItemAround, over the actor list by linear scan.
        /// </summary>
        public T GetActorAround<T>(V3 pos, double radius, bool ignoreHeight, out double minDisSqr) where T : Actor
        {
            minDisSqr = double.MaxValue;
            T result = null;
            for (int i = 0; i < mActorList.Count; i++)
            {
                var actor = mActorList[i] as T;
                if (actor == null || actor.Removed)
                    continue;

                var diff = actor.Pos - pos;
                if (!ignoreHeight && (diff.y < -2 || diff.y > 2))
                    continue;

                diff.y = 0;

                var distanceSqr = diff.MagnitudeSqr();
                if (distanceSqr > radius * radius)
                    continue;

                if (minDisSqr > distanceSqr)
                {
                    result = actor;
                    minDisSqr = distanceSqr;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps a scene item type to the matching nearest-object search using the ±2 height limit.
        /// Chest, Totem and any type without a case return null.
        /// </summary>
        public MapObj GetMapObjAround(V3 pos, double radius, SceneItemType type)
        {
            double minDisSqr;
            switch (type)
            {
                case SceneItemType.Killer:
                    {
                        return GetActorAround<Killer>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.Survivor:
                    {
                        return GetActorAround<Survivor>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.FireworksMachine:
                    {
                        return GetSceneItemAround<FireworksMachine>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.Wood:
                    {
                        return GetSceneItemAround<Wood>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.Chest:
                    {
                        return null;
                    }
                case SceneItemType.Totem:
                    {
                        return null;
                    }
                case SceneItemType.Closet:
                    {
                        return GetSceneItemAround<Closet>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.Launcher:
                    {
                        return GetSceneItemAround<Launcher>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.Window:
                    {
                        return GetSceneItemAround<Window>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.ExitGate:
                    {
                        return GetSceneItemAround<ExitGate>(pos, radius, false, out minDisSqr);
                    }
                case SceneItemType.ExitHole:
                    {
                        return GetSceneItemAround<ExitHole>(pos, radius, false, out minDisSqr);
                    }
            }
            return null;
        }

        /// <summary>
        /// Returns live items of type T accepted by InRange, in the shared map-object cache. That
        /// cache is also overwritten by GetOAsNonAlloc.
        /// </summary>
        public List<MapObj> GetSceneItemsAround<T>(V3 pos, double radius, bool ignoreHeight = false) where T : SceneItem
        {
            List<SceneItem> itemList;
            if (radius > MAX_RADIUS)
            {
                itemList = mSceneitemList;
            }
            else
            {
                mCacheSceneItemList.Clear();
                mQuadTreeSceneItem.Find(new AABB(pos - V3.One * radius, pos + V3.One * radius), mCacheSceneItemList);
                itemList = mCacheSceneItemList;
            }
            mCacheMapObjList.Clear();
            for (int i = 0; i < itemList.Count; i++)
            {
                var mapObj = itemList[i] as T;
                if (mapObj == null || mapObj.Removed)
                    continue;
                if (InRange(pos, mapObj.Pos, radius, ignoreHeight))
                    mCacheMapObjList.Add(mapObj);
            }
            return mCacheMapObjList;
        }

        /// <summary>
        /// Live survivors within radius that match any bit of statusBit (0 means all), returned in
        /// the shared survivor cache that GetSectorSurvivors also uses.
        /// </summary>
        public List<Survivor> GetRangeSurvivors(V3 pos, double radius, SurvivorStatus statusBit, bool ignoreHeight = false)
        {
            mCacheSurvivorList.Clear();
            for (int i = 0; i < mActorList.Count; i++)
            {
                var survivor = mActorList[i] as Survivor;
                if (survivor == null || survivor.Removed)
                    continue;
                if (statusBit != 0 && (survivor.Status & statusBit) == 0)
                    continue;

                if (InRange(pos, survivor.Pos, radius, ignoreHeight))
                    mCacheSurvivorList.Add(survivor);
            }
            return mCacheSurvivorList;
        }

        /// <summary>
        /// The height difference must be within ±2 unless ignoreHeight is set. Then a radius above
        /// MAX_RADIUS accepts any horizontal distance, and otherwise the horizontal distance must
        /// not exceed radius (the boundary counts as inside).
        /// </summary>
        public bool InRange(V3 pos, V3 targetPos, double radius, bool ignoreHeight)
        {
            var diff = targetPos - pos;
            if (!ignoreHeight)
            {
                if (diff.y < -2 || diff.y > 2)
                    return false;
            }

            if (radius > MAX_RADIUS)
                return true;

            diff.y = 0;
            var distanceSqr = diff.MagnitudeSqr();
            if (distanceSqr > radius * radius)
                return false;
            return true;
        }

        /// <summary>
        /// Fills oas with the operating areas of nearby scene items (box ±2 around pos) and of
        /// every actor whose local box contains pos. Returns how many were written. Matches beyond
        /// oas.Length are dropped, so the count never exceeds the array size.
        /// </summary>
        public int GetOAsNonAlloc(V3 pos, OperatingArea[] oas)
        {
            if (oas == null)
                return 0;

            var count = 0;

            mCacheMapObjList.Clear();
            mCacheSceneItemList.Clear();
            mQuadTreeSceneItem.Find(new AABB(pos - V3.One * 2, pos + V3.One * 2), mCacheSceneItemList);
            for (int i = 0; i < mCacheSceneItemList.Count; i++)
            {
                mCacheMapObjList.Add(mCacheSceneItemList[i]);
            }
            for (int i = 0; i < mActorList.Count; i++)
            {
                mCacheMapObjList.Add(mActorList[i]);
            }

            for (int i = 0; i < mCacheMapObjList.Count; i++)
            {
                var mapObj = mCacheMapObjList[i];
                if (mapObj == null || mapObj.Removed || mapObj.Areas == null)
                    continue;
                var diffPos = pos - mapObj.Pos;

                // Rotates the offset into the object's frame so the area boxes can stay
                // axis-aligned. Facing +z, or having no horizontal direction, needs no rotation.
                // Example: facing (1,0) along +x, an offset x = 1, z = 0 becomes local x = 0, z =
                // 1, which is straight ahead.
                var dir = (V2)mapObj.CurDir;
                if (dir.x != 0 || dir.z < 0)
                {
                    dir.Normalize();
                    diffPos = new V3(dir.z * diffPos.x - dir.x * diffPos.z, diffPos.y, dir.z * diffPos.z + dir.x * diffPos.x);
                }

                for (int j = 0; j < mapObj.Areas.Length; j++)
                {
                    var oaCfg = mapObj.Areas[j].oaCfg;
                    if (diffPos.x > oaCfg.max.x || diffPos.x < oaCfg.min.x)
                        continue;
                    if (diffPos.y > oaCfg.max.y || diffPos.y < oaCfg.min.y)
                        continue;
                    if (diffPos.z > oaCfg.max.z || diffPos.z < oaCfg.min.z)
                        continue;

                    if (count < oas.Length)
                    {
                        oas[count] = mapObj.Areas[j];
                        ++count;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Cylinder-versus-collider test: a box check on the cylinder's radius and height from
        /// pos.y upward, then the footprint test with the radius added.
        /// </summary>
        public static bool TestCollider(V3 pos, double radius, double height, ColliderInfo cld)
        {
            if (cld == null || !cld.Enable)
                return false;

            if (cld.min.x > pos.x + radius || cld.max.x < pos.x - radius || cld.min.y > pos.y + height || cld.max.y < pos.y || cld.min.z > pos.z + radius || cld.max.z < pos.z - radius)
                return false;

            return IsPointIn(pos, cld, radius);
        }

        /// <summary>
        /// Box-only test, with the top raised by inclienHeight. The collider polygon is not
        /// checked.
        /// </summary>
        public bool TestPointInCollider(V3 pos, ColliderInfo cld)
        {
            if (cld == null || !cld.Enable)
                return false;

            if (cld.min.x > pos.x || cld.max.x < pos.x || cld.min.y > pos.y || cld.max.y + cld.inclienHeight < pos.y || cld.min.z > pos.z || cld.max.z < pos.z)
                return false;

            return true;
        }

        /// <summary>
        /// True if any static collider's box, as tested by the overload above, contains the point.
        /// </summary>
        public bool TestPointInCollider(V3 pos)
        {
            bool ret = false;
            mCacheColliderList.Clear();
            mQuadTreeCollider.Find(new AABB(pos), mCacheColliderList);

            for (int i = 0; i < mCacheColliderList.Count; i++)
            {
                var cld = mCacheColliderList[i];
                if (TestPointInCollider(pos, cld))
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Finds the highest walkable surface under pos among static colliders whose padded
        /// footprint contains the point within radius. Tops above pos.y + addHeight are out of
        /// reach, so addHeight sets how high a surface can be climbed. The sloped surface height is
        /// max.y plus inclineVector·(point - inclineZero). Returns 0 when no collider qualifies.
        /// </summary>
        public double GetGroundHeight(V3 pos, double addHeight = 0, double radius = 0)
        {
            V2 posMin = pos;
            posMin.x -= radius;
            posMin.z -= radius;

            V2 posMax = pos;
            posMax.x += radius;
            posMax.z += radius;

            double maxY = pos.y + addHeight;

            double ret = double.MinValue;
            V2 point = pos;

            mCacheColliderList.Clear();
            mQuadTreeCollider.Find(new AABB(posMin, posMax), mCacheColliderList);
            for (int i = 0; i < mCacheColliderList.Count; i++)
            {
                var cld = mCacheColliderList[i];
                if (cld == null || !cld.Enable)
                    continue;
                // Colliders whose top cannot beat the current best, even with the full incline,
                // are skipped before the costlier footprint test.
                if (cld.min.x > posMax.x || cld.max.x < posMin.x || cld.max.y > maxY || cld.max.y + cld.inclienHeight <= ret || cld.min.z > posMax.z || cld.max.z < posMin.z)
                    continue;

                if (!IsPointIn(point, cld, radius))
                    continue;

                double height = cld.max.y + cld.inclineVector.Dot(point - cld.inclineZero);
                if (height > ret)
                    ret = height;
            }

            if (ret == double.MinValue)
                return 0;
            return ret;
        }

        /// <summary>
        /// Finds the lowest collider underside at or above pos.y over the footprint. It returns
        /// double.MaxValue when nothing is above, because there is no sentinel check here, unlike
        /// in GetGroundHeight.
        /// </summary>
        public double GetCeilingHeight(V3 pos, double radius = 0)
        {
            V2 posMin = pos;
            posMin.x -= radius;
            posMin.z -= radius;

            V2 posMax = pos;
            posMax.x += radius;
            posMax.z += radius;

            double minY = pos.y;

            double ret = double.MaxValue;
            V2 point = pos;

            mCacheColliderList.Clear();
            mQuadTreeCollider.Find(new AABB(pos), mCacheColliderList);
            for (int i = 0; i < mCacheColliderList.Count; i++)
            {
                var cld = mCacheColliderList[i];
                if (cld == null || !cld.Enable)
                    continue;
                if (cld.min.x > posMax.x || cld.max.x < posMin.x || cld.min.y < minY || cld.min.y >= ret || cld.min.z > posMax.z || cld.max.z < posMin.z)
                    continue;

                if (!IsPointIn(point, cld, radius))
                    continue;

                double height = cld.min.y + cld.inclineVector.Dot(point - cld.inclineZero);
                if (height < ret)
                    ret = height;
            }

            return ret;
        }

        /// <summary>
        /// Tests whether a point lies in the convex footprint grown by r plus the collider's
        /// padding. A point more than r outside any edge line is out. Within r outside an edge, it
        /// is in if it projects onto the edge span or lies within r of that edge's start vertex.
        /// With r zero or less, only the half-plane tests run. Example: r = 0.5 and a point 0.3
        /// outside an edge, within its span, returns true.
        /// </summary>
        static bool IsPointIn(V2 pos, ColliderInfo cld, double r)
        {
            r += cld.addRadius;
            double rSqr = r * r;
            //在内部标志，如果连续点在内，并且数量大於等於2（因为凸多边形内一点可能过一个点作做边的延长线）默认是在内部，反之亦然
            bool ret = cld.points.Length >= 2;
            for (int i = 0; i < cld.points.Length; i++)
            {
                var p = cld.points[i];
                var n = cld.normal[i];
                var subP = pos - p;
                var dotP = n.Dot(subP);
                if (dotP > r)
                    return false;

                if (r <= 0.0) continue;

                if (dotP > 0.0)
                {
                    var crossP = subP.Cross(n);
                    if (crossP >= 0 && crossP <= cld.len[i])
                        return true;
                    ret = false;
                }

                // Vertices are checked one per edge, so every corner region is reached through the
                // edge that starts at that vertex.
                if (subP.MagnitudeSqr() <= rSqr)
                    return true;
            }
            return ret;
        }

        public static double GetDistanceSquare(V3 from, V3 to)
        {
            var dx = from.x - to.x;
            var dy = from.y - to.y;
            var dz = from.z - to.z;
            return dx * dx + dy * dy + dz * dz;
        }

        public static double GetDistance(V3 from, V3 to)
        {
            return Math.Sqrt(GetDistanceSquare(from, to));
        }

        /// <summary>
        /// Measures line of sight from p1 to the top of actor2, at its position raised by its
        /// height.
        /// </summary>
        public bool IsActorConnected(V3 p1, Actor actor2)
        {
            var p2 = actor2.Pos;
            p2.y += actor2.GetHeight();
            V3 pi;
            return IsConnected(p1, p2, out pi);
        }

        public bool IsActorConnected(Actor actor1, Actor actor2)
        {
            var p1 = actor1.Pos;
            var p2 = actor2.Pos;
            p1.y += actor1.GetHeight();
            p2.y += actor2.GetHeight();
            V3 pi;
            return IsConnected(p1, p2, out pi);
        }

        public bool IsConnected(V3 p1, V3 p2)
        {
            V3 pi;
            return IsConnected(p1, p2, out pi);
        }

        /// <summary>
        /// Tests whether the straight segment p1→p2 is clear of static colliders and scene items.
        /// pi receives the blocking point, or zero when the segment is clear. Scene items located
        /// exactly at either endpoint are skipped, so an item being looked at does not block
        /// itself. A zero-length segment counts as connected.
        /// </summary>
        public bool IsConnected(V3 p1, V3 p2, out V3 pi)
        {
            var param = mCacheParamObj;
            param.v3 = p2 - p1;
            if (param.v3.IsZero)
            {
                pi = V3.Zero;
                return true;
            }

            param.pos3 = p1;
            param.pos2 = p1;
            param.v2 = param.v3;
            // v3 becomes the unit 3D direction and v2 the unit horizontal direction. length2to3
            // converts horizontal distance into distance along the segment; it is set only when
            // length2 > 0. Example: p1 = (0,0,0) and p2 = (3,12,4) give length2 = 5, length3 = 13
            // and length2to3 = 2.6.
            param.length2 = param.v2.Magnitude();
            var length3 = param.v3.Magnitude();

            if (param.length2 > 0)
            {
                param.v2 *= 1 / param.length2;
                param.length2to3 = length3 / param.length2;
            }
            if (length3 > 0)
            {
                param.v3 *= 1 / length3;
            }

            param.min = p1;
            param.max = p2;
            if (p1.x > p2.x)
            {
                param.min.x = p2.x;
                param.max.x = p1.x;
            }
            if (p1.y > p2.y)
            {
                param.min.y = p2.y;
                param.max.y = p1.y;
            }
            if (p1.z > p2.z)
            {
                param.min.z = p2.z;
                param.max.z = p1.z;
            }

            mCacheColliderList.Clear();
            mQuadTreeCollider.Find(new AABB(param.min, param.max), mCacheColliderList);
            for (int i = 0; i < mCacheColliderList.Count; i++)
            {
                var cld = mCacheColliderList[i];
                if (TestIntersection(param, cld))
                {
                    pi = param.pi;
                    return false;
                }
            }

            mCacheSceneItemList.Clear();
            mQuadTreeSceneItem.Find(new AABB(param.min, param.max), mCacheSceneItemList);
            for (int i = 0; i < mCacheSceneItemList.Count; i++)
            {
                var sceneItem = mCacheSceneItemList[i];
                if (sceneItem.Removed || sceneItem.Pos == p1 || sceneItem.Pos == p2)
                    continue;
                if (TestIntersection(param, sceneItem.Collider))
                {
                    pi = param.pi;
                    return false;
                }
            }
            pi = V3.Zero;
            return true;
        }

        /// <summary>
        /// Tests the segment against one collider, in this order: box rejection, distance from the
        /// collider's center to the line compared with maxRadius, crossing of the bottom or top
        /// face, crossing of a shifted side wall, and then rounded corners when the collider has
        /// padding. On a hit, param.pi holds the point found.
        /// </summary>
        static bool TestIntersection(_IntersectionParam param, ColliderInfo cld)
        {
            if (cld == null || !cld.Enable)
                return false;

            if (cld.min.x > param.max.x || cld.max.x < param.min.x || 
                cld.min.y > param.max.y || cld.max.y + cld.inclienHeight < param.min.y || 
                cld.min.z > param.max.z || cld.max.z < param.min.z)
                return false;

            var diff = ((cld.min + cld.max) * 0.5) - param.pos3;
            // Because v3 is unit length, the length of this cross product is the perpendicular
            // distance from the collider's center to the line.
            var dot = V3.Cross(param.v3, diff);
            if (dot.MagnitudeSqr() > cld.maxRadius * cld.maxRadius)
                return false;

            V2 pi;
            if (param.pos3.y <= cld.min.y && (param.v3.y > 0 ? param.max.y : param.min.y) >= cld.min.y && param.v3.y != 0)
            {
                // Converts the rise to the bottom face into horizontal distance. In the example
                // above, reaching y = 6 gives 6 / ((12/13)·2.6) = 2.5, which is halfway across
                // horizontally. The footprint is then tested at that point with no padding.
                double multiplier = (cld.min.y - param.pos3.y) / (param.v3.y * param.length2to3);
                pi = param.pos2 + (param.v2 * multiplier);
                if (IsPointIn(pi, cld, 0.0))
                {
                    param.pi = new V3(pi, cld.min.y);
                    return true;
                }
            }
            else if (param.pos3.y >= cld.max.y && (param.v3.y > 0 ? param.max.y : param.min.y) <= cld.max.y && param.v3.y != 0)
            {
                // Descending case: v3.y is negative, so the multiplier is negative and subtracting
                // it moves forward along v2 to where the line crosses the top.
                double multiplier = (param.pos3.y - cld.max.y) / (param.v3.y * param.length2to3);
                pi = param.pos2 - (param.v2 * multiplier);
                if (IsPointIn(pi, cld, 0.0))
                {
                    param.pi = new V3(pi, cld.max.y);
                    return true;
                }
            }

            // A vertical segment has no horizontal direction, so only the face crossings above
            // apply to it.
            if (param.length2 <= 0.0)
                return false;

            // tMin is the smallest horizontal distance at which the ray meets a padded side wall
            // within its span. The starting value 999 stays when no wall is met, and IsHeightIn
            // then rejects it as out of range unless the segment is that long.
            double tMin = 999.0;
            for (int i = 0; i < cld.points.Length; i++)
            {
                var n = cld.normal[i];
                if (n.IsZero)
                    continue;

                var dotN = -param.v2.Dot(n);
                if (dotN == 0)
                    continue;

                var ab = param.pos2 - cld.points[i] - n * cld.addRadius;
                var crossAb = param.v2.Cross(ab);
                var r = crossAb / dotN;
                if (r < 0.0 || r > cld.len[i])
                    continue;

                var t = n.Dot(ab) / dotN;
                if (t < tMin)
                    tMin = t;
            }

            var flagMin = IsHeightIn(param, tMin, cld, false);
            if (flagMin == 0)
                return true;
            // Rounded corners only exist when the collider is padded.
            if (cld.addRadius <= 0.0)
                return false;

            var radiusSqr = cld.addRadius * cld.addRadius;
            for (int i = 0; i < cld.points.Length; i++)
            {
                var ps = cld.points[i] - param.pos2;

                var psXv = param.v2.Cross(ps);
                var sqrt = radiusSqr - psXv * psXv;
                if (sqrt < 0)
                    continue;

                // t is the horizontal distance of closest approach to the vertex, clamped to the
                // segment. If the line is inside the height there, it is blocked. If it passes
                // below the bottom there, the whole test ends as not blocking.
                var t = param.v2.Dot(ps);
                var flag = IsHeightIn(param, t, cld, true);
                if (flag == 0)
                    return true;
                if (flag < 0)
                    return false;
                // Moves by the half-chord to the end of the corner circle where the line is lower:
                // the entry end when rising, the exit end when falling. Being at or below the top
                // there counts as blocked.
                t += (param.v3.y > 0 ? -1 : 1) * Math.Sqrt(sqrt);
                if (IsHeightIn(param, t, cld, true) <= 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a horizontal distance along the segment to the 3D point (stored in param.pi) and
        /// classifies its height. It returns -2 when the distance is outside the segment and not
        /// clamped, -1 below the bottom, 0 within the collider or under its sloped top, and 1
        /// above. With fitLen set, the distance is clamped to the segment instead of being
        /// rejected.
        /// </summary>
        static int IsHeightIn(_IntersectionParam param, double length2, ColliderInfo cld, bool fitLen)
        {
            if (length2 < 0.0)
            {
                if (!fitLen)
                    return -2;
                length2 = 0.0;
            }
            else if (length2 > param.length2)
            {
                if (!fitLen)
                    return -2;
                length2 = param.length2;
            }

            param.pi = param.pos3 + param.v3 * (length2 * param.length2to3);

            var dy = param.pi.y;
            if (dy < cld.min.y)
                return -1;
            dy -= cld.max.y;
            if (dy <= 0)
                return 0;

            if (cld.inclienHeight <= 0)
                return 1;

            // Above max.y, a point is still inside if it lies under the incline plane. The plane
            // formula matches GetGroundHeight's.
            if (dy > cld.inclienHeight)
                return 1;

            if (dy <= cld.inclineVector.Dot((V2)param.pi - cld.inclineZero))
                return 0;
            return 1;
        }

        /// <summary>
        /// Sweep state for one step. pos and tmp are the horizontal start and end points, tmpMin
        /// and tmpMax the swept box, minT the earliest contact fraction (1 means none), minL the
        /// slide direction, minCld the collider hit, and ignore the number of leading mMoveIgnore
        /// entries to skip.
        /// </summary>
        class _MoveParam
        {
            public V2 pos;
            public V2 step;
            public V2 tmp;
            public V3 tmpMin;
            public V3 tmpMax;

            public double minT;
            public V2 minL;
            public ColliderInfo minCld;
            public int ignore;
        }

        /// <summary>
        /// Line-of-sight state: the 3D start and unit direction, the horizontal start and unit
        /// direction, the segment's box, the horizontal length, the horizontal-to-3D length ratio,
        /// and the last computed point.
        /// </summary>
        class _IntersectionParam
        {
            public V3 pos3;
            public V3 v3;
            public V2 pos2;
            public V2 v2;
            public V3 min;
            public V3 max;
            public double length2;
            public double length2to3;
            public V3 pi;
        }
    }
}
