/*
 * Double-precision 2D vector on the horizontal x/z plane. It converts implicitly from V3 by
 * dropping y, and V3 converts back with y set to 0. The operators return new values, while
 * Normalize changes the vector in place.
 */
using System;

namespace Logic
{
    public struct V2
    {
        // Methods
        public V2(double _x, double _z)
        {
            this.x = _x;
            this.z = _z;
        }

        public V2(V3 p)
        {
            this.x = p.x;
            this.z = p.z;
        }

        public static V2 Parse(string str)
        {
            // Expects plain "a,b" text; unlike V3's string constructor, it does not strip
            // parentheses.
            string[] arr = str.Split(',');

            return new V2(double.Parse(arr[0]), double.Parse(arr[1]));
        }

        /// <summary>
        /// Being implicit, any V3 can be passed where a V2 is expected, and y is silently lost.
        /// </summary>
        public static implicit operator V2(V3 p)
        {
            return new V2(p.x, p.z);
        }

        public static V2 operator +(V2 p1, V2 p2)
        {
            return new V2(p1.x + p2.x, p1.z + p2.z);
        }

        public static V2 operator -(V2 p1, V2 p2)
        {
            return new V2(p1.x - p2.x, p1.z - p2.z);
        }

        public static V2 operator *(V2 p, double v)
        {
            return new V2(p.x * v, p.z * v);
        }
        //成员变量
        public double x;
        public double z;
        //属性
        public static V2 Zero { get { return sZero; } }
        /// <summary>
        /// Compares exactly, with no tolerance.
        /// </summary>
        public bool IsZero { get { return x == 0 && z == 0; } }
        //函数
        public override string ToString()
        {
            // Uses two decimals: (1.234, -5) prints as "(1.23,-5.00)".
            return string.Format("({0:f2},{1:f2})", x, z);
        }
        /// <summary>
        /// The engine's 2D vector (x, z), for the views.
        /// </summary>
        public UnityEngine.Vector2 ToVector2()
        {
            return new UnityEngine.Vector2((float)x, (float)z);
        }
        public double Dot(V2 v1)
        {
            return x * v1.x + z * v1.z;
        }
        public double Cross(V2 v1)
        {
            // Returns the z-like scalar of a 2D cross product: (1,0) crossed with (0,1) gives 1
            // and with (0,-1) gives -1, so the sign tells which side v1 lies on.
            return x * v1.z - z * v1.x;
        }
        public double Magnitude()
        {
            return System.Math.Sqrt(MagnitudeSqr());
        }
        public double MagnitudeSqr()
        {
            return x * x + z * z;
        }
        //返回顺时针方向的法向量
        public V2 Normal()
        {
            // Turns (x, z) into (-z, x): (1, 0) becomes (0, 1) with the same length.
            return new V2(-z, x);
        }
        public void Normalize()
        {
            double m = Magnitude();
            // A zero-length vector is left unchanged.
            if (m > 0)
                this = this * (1f / m);
        }
        //静态变量
        static V2 sZero = new V2(0, 0);
    }
}
