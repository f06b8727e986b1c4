/*
 * Holds one ellipse's four directional extents, its area, z position, depth index, depth,
 * image-space extents and an equivalent diameter. The copy constructor, Copy and CloneTo move
 * these fields between instances. CalcArea derives Area from the extents and stores it.
 * NormalizeRadius returns a scaled copy.
 */
using System;

namespace GarroRa
{
    #region 椭圆结构体
    /// <summary>
    /// 椭圆
    /// </summary>
    public class myEllipse
    {
        /// <summary>
        /// a1 and a2 are the extents along one axis and b1, b2 along the other; CalcArea and
        /// NormalizeRadius add each pair into a full axis.
        /// </summary>
        public double a1 { get; set; } //上下左右
        public double a2 { get; set; }
        public double b1 { get; set; }
        public double b2 { get; set; }
        public double Area { get; set; }//面积

        public double z { get; set; }//z坐标
        public int deepIndex { get; set; }//深度索引
        public float Depth { get; set; }//平行于z方向深度
        //图像坐标
        public float a1M { get; set; } //上下左右
        public float a2M { get; set; }
        public float b1M { get; set; }
        public float b2M { get; set; }
        public double dDiamter { get; set; }//等效直径

        public myEllipse()
        {
            a1 = 0;
            a2 = 0;
            b1 = 0;
            b2 = 0;
            Area = 0;
            z = 0;
            deepIndex = 0;
            Depth = 0;
            a1M = 0;
            a2M = 0;
            b1M = 0;
            b2M = 0;
            dDiamter = 0;
        }
        public myEllipse(myEllipse others)
        {
            a1 = others.a1;
            a2 = others.a2;
            b1 = others.b1;
            b2 = others.b2;
            Area = others.Area;
            z = others.z;
            deepIndex = others.deepIndex;
            Depth = others.Depth;
            a1M = others.a1M;
            a2M = others.a2M;
            b1M = others.b1M;
            b2M = others.b2M;
            dDiamter = others.dDiamter;
        }

        /// <summary>
        /// Overwrites this instance from others except Area, which keeps its current value, unlike
        /// the copy constructor.
        /// </summary>
        public void Copy(myEllipse others)
        {
            a1 = others.a1;
            a2 = others.a2;
            b1 = others.b1;
            b2 = others.b2;
            z = others.z;
            deepIndex = others.deepIndex;
            Depth = others.Depth;
            a1M = others.a1M;
            a2M = others.a2M;
            b1M = others.b1M;
            b2M = others.b2M;
            dDiamter = others.dDiamter;
        }

        public myEllipse CloneTo()
        {
            myEllipse newellipse = new myEllipse(this);
            return newellipse;
        }

        /// <summary>
        /// 计算椭圆面积
        /// </summary>
        /// <returns></returns>
        public double CalcArea()
        {
            // Treats a1+a2 and b1+b2 as full axes, so pi*A*B/4 equals pi times the two semi-axes;
            // e.g. a1=a2=2, b1=b2=1 gives 4*2*pi/4, about 6.28, also stored in Area.
            Area = (a1 + a2) * (b1 + b2) * Math.PI / 4;
            return Area;
        }

        /// <summary>
        /// Returns a new ellipse and leaves this one unchanged; e.g. extents 3,1,2,2 sum to 8 and
        /// become 0.375, 0.125, 0.25, 0.25. If MyMath.Equal treats the sum as zero, the copy keeps
        /// the raw extents, so no division happens.
        /// </summary>
        public myEllipse NormalizeRadius()
        {
            myEllipse ellipse = new myEllipse(this);
            double len = a1 + a2 + b1 + b2;
            if (!MyMath.Equal(len, 0))
            {
                ellipse.a1 = a1 / len;
                ellipse.a2 = a2 / len;
                ellipse.b1 = b1 / len;
                ellipse.b2 = b2 / len;
            }
            return ellipse;
        }
    }
    #endregion

}
