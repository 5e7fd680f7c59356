/*
 * Double-precision 3D vector for positions and directions, with xz as the ground plane and +y as
 * up. The operators build new values, but Normalize and GoDistance change the receiver in place.
 * Calling them on a copy, such as a value returned by a property, changes only that copy. Equality
 * compares components exactly. The two Rotate methods turn local offsets (z forward, x right) into
 * parent space for a given facing direction.
 */
using System;

namespace Logic
{
    public struct V3
    {
        // Methods
        public V3(double _x, double _y, double _z)
        {
            this.x = _x;
            this.y = _y;
            this.z = _z;
        }

        public V3(V2 p, double _y)
        {
            this.x = p.x;
            this.y = _y;
            this.z = p.z;
        }

        public V3(string str)
        {
            // Trim strips surrounding parentheses, so "(1,2,3)" and "1,2,3" parse alike;
            // double.Parse also tolerates spaces around each number.
            str = str.Trim('(', ')');
            string[] arr = str.Split(',');

            x = double.Parse(arr[0]);
            y = double.Parse(arr[1]);
            z = double.Parse(arr[2]);
        }

        public static implicit operator V3(V2 p)
        {
            return new V3(p.x, 0, p.z);
        }

        public static V3 operator +(V3 p1, V3 p2)
        {
            return new V3(p1.x + p2.x, p1.y + p2.y, p1.z + p2.z);
        }

        /// <summary>
        /// Adding a V2 shifts only x and z and keeps y.
        /// </summary>
        public static V3 operator +(V3 p1, V2 p2)
        {
            return new V3(p1.x + p2.x, p1.y, p1.z + p2.z);
        }

        public static V3 operator -(V3 p1, V3 p2)
        {
            return new V3(p1.x - p2.x, p1.y - p2.y, p1.z - p2.z);
        }

        public static V3 operator -(V3 p1, V2 p2)
        {
            return new V3(p1.x - p2.x, p1.y, p1.z - p2.z);
        }
        public static V3 operator *(V3 p1, double v)
        {
            return new V3(p1.x * v, p1.y * v, p1.z * v);
        }
        public static V3 operator /(V3 p1, double v)
        {
            // Multiplies by the reciprocal; v = 0 gives infinite or NaN components instead of an
            // exception.
            double fInvScalar = 1.0f / v;
            return new V3(p1.x * fInvScalar, p1.y * fInvScalar, p1.z * fInvScalar);
        }
        public static bool operator ==(V3 p1, V3 p2)
        {
            return (p1.x == p2.x && p1.y == p2.y && p1.z == p2.z);
        }
        public static bool operator !=(V3 p1, V3 p2)
        {
            return (p1.x != p2.x || p1.y != p2.y || p1.z != p2.z);
        }
        public override int GetHashCode()
        {
            // Summing the hashes keeps equal vectors on equal hashes, but permutations such as
            // (1,2,3) and (3,2,1) collide.
            return x.GetHashCode() + y.GetHashCode() + z.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!(obj is V3))
                return false;
            V3 v = (V3)obj;
            return (v.x == x && v.y == y && v.z == z);
        }
        public double DistanceSquare(V3 p)
        {
            // The difference runs from this to p; its squared length avoids a square root.
            V3 vec = p - this;
            return vec.x * vec.x + vec.y * vec.y + vec.z * vec.z;
        }
        public double Distance(V3 p)
        {
            return System.Math.Sqrt(DistanceSquare(p));
        }
        public bool Contain(V3 p, double range)
        {
            // Compares squares to avoid a square root; a point exactly at range counts as
            // contained.
            return DistanceSquare(p) <= range * range;
        }
        /// <summary>
        /// Moves at most distance toward target: from (0,0,0) toward (10,0,0), distance 3 lands on
        /// (3,0,0), and distance 20 lands exactly on target.
        /// </summary>
        public bool GoDistance(V3 target, double distance)
        {
            V3 delta = target - this;
            double d = System.Math.Sqrt(delta.x * delta.x + delta.y * delta.y + delta.z * delta.z);
            // Already on target means no direction exists, so nothing moves and the result is
            // false.
            if (d <= 0)
                return false;
            if (d > distance)
            {
                delta.x = delta.x * distance / d;
                delta.y = delta.y * distance / d;
                delta.z = delta.z * distance / d;
            }
            this = this + delta;
            return true;
        }
        public void Normalize()
        {
            double len = System.Math.Sqrt(x * x + y * y + z * z);
            // A zero-length vector becomes Zero instead of NaN.
            if (len > 0.0f)
                this = this / len;
            else
                this = Zero;
        }
        public static V3 Parse(string str)
        {
            string[] arr = str.Split(',');

            return new V3(double.Parse(arr[0]), double.Parse(arr[1]), double.Parse(arr[2]));
        }

        //成员变量
        public double x;
        public double y;
        public double z;
        //属性
        static V3 sZero = new V3(0, 0, 0);
        static V3 sOne = new V3(1, 1, 1);
        /// <summary>
        /// Forward is +z and Up is +y, matching the local frame the Rotate methods use.
        /// </summary>
        static V3 sForward = new V3(0, 0, 1);
        static V3 sUp = new V3(0, 1, 0);
        public static V3 Zero { get { return sZero; } }
        public static V3 One { get { return sOne; } }
        public static V3 Forward { get { return sForward; } }
        public static V3 Up { get { return sUp; } }
        /// <summary>
        /// Compares exactly, so tiny leftover components count as non-zero.
        /// </summary>
        public bool IsZero { get { return this == sZero; } }
        public V3 Normalized
        {
            get
            {
                V3 v = this;
                double len = System.Math.Sqrt(x * x + y * y + z * z);
                if (len > 0.0f)
                    v = v / len;
                else
                    v = V3.Zero;
                return v;
            }
        }
        /// <summary>
        /// Returns a copy with y cleared; the receiver is unchanged.
        /// </summary>
        public V3 SetYZero
        {
            get
            {
                V3 v = this;
                v.y = 0f;
                return v;
            }
        }

        //函数
        public override string ToString()
        {
            // Prints each component with two decimals.
            return string.Format("({0:f2},{1:f2},{2:f2})", x, y, z);
        }
        /// <summary>
        /// The same point in the engine's single-precision vector, for the views.
        /// </summary>
        public UnityEngine.Vector3 ToVector3()
        {
            return new UnityEngine.Vector3((float)x, (float)y, (float)z);
        }
        public static double Dot(V3 v1, V3 v2)
        {
            return (v1.x * v2.x + v1.y * v2.y + v1.z * v2.z);
        }
        /// <summary>
        /// 2d空间里的夹角
        /// </summary>
        public static double Dot2d(V3 v1, V3 v2)
        {
            // Both arguments are copies. v1 takes v2's y and is then normalized, while v2 is used
            // as given: v1 = (3,0,4) and v2 = (0,0,1) give (0.6,0,0.8)·v2 = 0.8.
            v1.y = v2.y;
            v1.Normalize();
            return (v1.x * v2.x + v1.y * v2.y + v1.z * v2.z);
        }

        public static V3 Cross(V3 v1, V3 v2)
        {
            return new V3(v1.y * v2.z - v1.z * v2.y, v1.z * v2.x - v1.x * v2.z, v1.x * v2.y - v1.y * v2.x);
        }
        //在xz平面上转动，就是坐标系变化（局部坐标定义：z为前，x为右）
        public V3 RotateLocalToParent2D(V3 parentDir)
        {
            // With parentDir (0,0,1), (x,0,z) comes back unchanged. With parentDir (1,0,0), local
            // forward (0,0,1) becomes (1,0,0) and local right (1,0,0) becomes (0,0,-1). Lengths
            // scale with parentDir's xz length, and y is dropped.
            return new V3(parentDir.z * x + parentDir.x * z, 0, parentDir.z * z - parentDir.x * x);
        }
        //带倾角转动，根据角色方向对俯视图上的点转角为角色上的
        public V3 RotateLocalToParentApproximate(V3 parentDir)
        {
            // x and z match the 2D version, while y becomes dz·y + dy·z, which adds a tilt from
            // the direction's y per unit of forward offset; parentDir (0,0,1) returns the point
            // unchanged.
            return new V3(parentDir.z * x + parentDir.x * z, parentDir.z * y + parentDir.y * z, parentDir.z * z - parentDir.x * x);
        }
        public double MagnitudeSqr()
        {
            return x * x + y * y + z * z;
        }
        public double Magnitude()
        {
            return System.Math.Sqrt(x * x + y * y + z * z);
        }
        //两矢量夹角余弦值
        public static bool IsFront(V3 forward, V3 pos)
        {
            // Delegates to the overload below with 0.487 as the threshold on the squared cosine.
            return IsFront(forward, pos, 0.487);
        }
        //两矢量夹角余弦值
        public static bool IsFront(V3 forward, V3 pos, double halfCosSqr)
        {
            double f = V3.Dot(forward, pos);
            // f > 0 is needed because squaring drops the sign, so points behind would otherwise
            // pass; it also stops a zero pos before 0/0. For forward (0,0,1), pos (1,0,1) gives
            // 1/2 = 0.5 ≥ 0.487 (true), and pos (1,0,0.9) gives 0.81/1.81 ≈ 0.447 (false).
            return f > 0 && ((f * f) / (forward.MagnitudeSqr() * pos.MagnitudeSqr())) >= halfCosSqr;
        }
    }
}
