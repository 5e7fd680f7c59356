/*
 * Draws a radar chart as a UI Graphic. Each entry of Values is a percentage that places one vertex
 * on its own spoke around the local origin. The polygon is filled with color and ringed by a band
 * outLineWidth wide in outLineColor. Setting a property marks the vertices dirty, and
 * OnPopulateMesh recomputes the points through GetVectors before building the mesh. Nothing is
 * drawn until Values is assigned through its setter, because Awake clears _isSetValue and the
 * serialized array alone never sets it.
 */
using Logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 雷达图UI型控件
/// </summary>
[AddComponentMenu("UI/Image", 12)]
public class UIPropWidget : MaskableGraphic
{

    /// <summary>
    /// 属性值，按百分比显示
    /// </summary>
    [SerializeField] private int[] values;
    public int[] Values
    {
        get
        {
            return values;
        }

        set
        {
            // Only an identical array reference is skipped. The incoming array is copied, so later
            // edits to it do not change the chart until Values is set again.
            if (values == value)
            {
                return;
            }

            values = new int[value.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = value[i];
            }

            _isSetValue = true;
            GetVectors();
            SetVerticesDirty();
        }
    }

    [SerializeField] private Color color;
    public Color Color
    {
        get
        {
            return color;
        }

        set
        {
            if (color == value)
            {
                return;
            }

            color = value;
            SetVerticesDirty();
        }
    }

    [SerializeField] private Color outLineColor;
    public Color OutLineColor
    {
        get
        {
            return outLineColor;
        }

        set
        {
            if (outLineColor == value)
            {
                return;
            }

            outLineColor = value;
            SetVerticesDirty();
        }
    }


    /// <summary>
    /// 外边框宽度
    /// </summary>
    [SerializeField] private int outLineWidth;
    public int OutLineWidth
    {
        get
        {
            return outLineWidth;
        }

        set
        {
            outLineWidth = value;

            // There is no equality check here, unlike the color setters, so every assignment
            // recomputes the points.
            GetVectors();
            SetVerticesDirty();
        }
    }

    // 表示的实际属性值
    private Vector3[] vectsShow;
    // 外边框内侧点
    private Vector3[] vectsOutLine1;
    // 外边框外侧点
    private Vector3[] vectsOutLine2;

    private float vectorLength;
    /// <summary>
    /// Set only by the Values setter; GetVectors and OnPopulateMesh return early while it is false.
    /// </summary>
    private bool _isSetValue;

    protected void Awake()
    {
        _isSetValue = false;
    }

    /// <summary>
    /// 得到计算后需要的点
    /// </summary>
    private void GetVectors()
    {
        if (!_isSetValue)
        {
            return;
        }

        //设置展示点数组
        vectsShow = new Vector3[values.Length];

        //设置外边框内侧点
        vectsOutLine1 = new Vector3[values.Length];

        //稍微比内侧点大一点
        vectsOutLine2 = new Vector3[values.Length];

        var Rect = GetPixelAdjustedRect();
        //顶点距离原点距离
        vectorLength = Rect.height / 2;

        //计算角度
        var angle = 360f * Mathf.Deg2Rad / vectsShow.Length;
        //计算每个属性点坐标
        for (int i = 0; i < vectsShow.Length; i++)
        {
            vectsShow[i] = new Vector3(vectorLength * Mathf.Sin(angle * i), vectorLength * Mathf.Cos(angle * i)) * values[i] / 100;
        }


        for (int i = 0; i < vectsOutLine1.Length; i++)
        {
            // Inner outline points sit on the fill points but are separate vertices, so they can
            // carry outLineColor.
            vectsOutLine1[i] = vectsShow[i];
        }

        // Each outer point moves its fill point along the sum of the unit vectors from its two
        // neighbours toward it. The distance is outLineWidth divided by the cosine of angle1,
        // which is derived from what ExtendFuncHelper.Angle2 returns for those two edges. The
        // first point uses the last as its other neighbour and the last uses the first, which
        // closes the ring.
        for (int i = 0; i < vectsOutLine2.Length; i++)
        {
            //取当前点之前和之后的点的边相加，然后等分得出最终角度。

            if (i + 1 < vectsOutLine2.Length && i - 1 >= 0)
            {
                var pointBeforeToLeft = vectsShow[i] - vectsShow[i + 1];
                var pointBeforeToRight = vectsShow[i] - vectsShow[i - 1];
                var angle1 = (180 - ExtendFuncHelper.Angle2(pointBeforeToLeft, pointBeforeToRight)) / 2;

                var length = 1 / Mathf.Cos(angle1 * Mathf.Deg2Rad);

                vectsOutLine2[i] = (pointBeforeToLeft.normalized + pointBeforeToRight.normalized).normalized * length * outLineWidth + vectsShow[i];
            }
            //补第一个点
            else if (i - 1 < 0)
            {
                var pointBeforeToLeft = vectsShow[i] - vectsShow[vectsOutLine2.Length - 1];
                var pointAfterToRight = vectsShow[i] - vectsShow[i + 1];
                var angle1 = (180 - ExtendFuncHelper.Angle2(pointBeforeToLeft, pointAfterToRight)) / 2;

                var length = 1 / Mathf.Cos(angle1 * Mathf.Deg2Rad);

                vectsOutLine2[i] = (pointBeforeToLeft.normalized + pointAfterToRight.normalized).normalized * length * outLineWidth + vectsShow[i];
            }
            //补最后一个点
            else if (i + 1 >= vectsOutLine2.Length)
            {
                var pointAfterToLeft = vectsShow[i] - vectsShow[0];
                var pointBeforeToRight = vectsShow[i] - vectsShow[i - 1];
                var angle1 = (180 - ExtendFuncHelper.Angle2(pointAfterToLeft, pointBeforeToRight)) / 2;

                var length = 1 / Mathf.Cos(angle1 * Mathf.Deg2Rad);

                vectsOutLine2[i] = (pointAfterToLeft.normalized + pointBeforeToRight.normalized).normalized * length * outLineWidth + vectsShow[i];
            }


        }
    }

    /// <summary>
    /// 绘制三角形
    /// </summary>
    /// <param name="toFill"></param>
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (!_isSetValue)
        {
            return;
        }

        //获取/计算需要的点
        GetVectors();

        //清除之前绘制内容
        toFill.Clear();

        //添加中心点
        toFill.AddVert(new Vector3(0, 0), color, new Vector2(0f, 0f));

        //添加属性展示点
        for (int i = 0; i < vectsShow.Length; i++)
        {
            // Vertex layout: index 0 is the centre, 1..n are the fill points, n+1..2n the inner
            // outline points and 2n+1..3n the outer ones, where n is the number of values. The
            // triangle indices below rely on this order.
            toFill.AddVert(vectsShow[i], color, new Vector2(0f, 0f));
        }

        //添加外边框内侧点
        for (int i = 0; i < vectsOutLine1.Length; i++)
        {
            toFill.AddVert(vectsOutLine1[i], outLineColor, new Vector2(0f, 0f));
        }

        //添加外边框外侧点
        for (int i = 0; i < vectsOutLine2.Length; i++)
        {
            toFill.AddVert(vectsOutLine2[i], outLineColor, new Vector2(0f, 0f));
        }

        //添加中心与每相邻2个顶点3角形绘制面
        for (int i = 0; i < vectsShow.Length; i++)
        {
            // Fan from the centre, where the last triangle wraps back to vertex 1; with 5 values
            // it is (0, 5, 1).
            if (i + 2 <= vectsShow.Length)
            {
                toFill.AddTriangle(0, i + 1, i + 2);
            }
            else
            {
                toFill.AddTriangle(0, i + 1, 1);
            }
        }

        //添加外边框四边形绘制面
        for (int i = 0; i < vectsOutLine1.Length; i++)
        {
            if (i + 1 < vectsOutLine1.Length)
            {
                // Each edge's band quad joins inner points i+1+n and i+2+n with outer points
                // i+1+2n and i+2+2n. The quad is covered twice, once split along each diagonal.
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length, i + 2 + vectsOutLine1.Length, i + 1 + vectsOutLine1.Length * 2);
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length, i + 2 + vectsOutLine1.Length, i + 2 + vectsOutLine1.Length * 2);
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length * 2, i + 2 + vectsOutLine1.Length * 2, i + 1 + vectsOutLine1.Length);
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length * 2, i + 2 + vectsOutLine1.Length * 2, i + 2 + vectsOutLine1.Length);
            }
            else
            {
                // Closing edge from the last point back to the first; with 5 values it uses inner
                // vertices 10 and 6 and outer vertices 15 and 11.
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length, 1 + vectsOutLine1.Length, i + 1 + vectsOutLine1.Length * 2);
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length, 1 + vectsOutLine1.Length, 1 + vectsOutLine1.Length * 2);
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length * 2, 1 + vectsOutLine1.Length * 2, i + 1 + vectsOutLine1.Length);
                toFill.AddTriangle(i + 1 + vectsOutLine1.Length * 2, 1 + vectsOutLine1.Length * 2, 1 + vectsOutLine1.Length);
            }
        }
    }



}
