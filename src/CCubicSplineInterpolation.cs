/*
 * Fits a cubic spline through control points given in ascending x order and evaluates it, either
 * at a single x or on an evenly spaced grid. The constructor copies the points and calls Spline,
 * which solves a tridiagonal system for the slope at every node and leaves those slopes in B.
 * m_bCreate records whether that succeeded, and every public call checks it first. GetYByX finds
 * the segment that holds x and evaluates the cubic Hermite form from the segment's two end values
 * and slopes. GetInterpolationPts fills the caller's arrays by calling GetYByX across a grid from
 * X[0] to X[N].
 */
using System;

namespace GarroRa
{
    public class CCubicSplineInterpolation
    {
        /// <summary>
        /// False after a null array, fewer than three points or a failed solve; both public methods
        /// then return false and leave their outputs untouched.
        /// </summary>
        protected bool m_bCreate;    //是否初始化标记

        /// <summary>
        /// Index of the last control point, so one less than the point count.
        /// </summary>
        protected int N;            //原始数据点数
        /// <summary>
        /// Number of grid intervals, one less than the requested output count.
        /// </summary>
        protected int M;            //插值点总数
        protected double[] X;       //原始数据x点数组
        protected double[] Y;       //原始数据y点数组
        protected double[] Z;       //输出的插值数据x点数组
        protected double[] F;       //输出的插值数据y点数组
        //临时存储
        protected double[] H;
        /// <summary>
        /// A, C and D hold the super-diagonal, sub-diagonal and diagonal of the slope equations
        /// during Spline; H[i] is the width X[i+1]-X[i], so X must be strictly ascending or a width
        /// becomes zero.
        /// </summary>
        protected double[] A;
        /// <summary>
        /// After Spline, B[i] holds the spline's first derivative at X[i].
        /// </summary>
        protected double[] B;
        protected double[] C;
        protected double[] D;

        /// <summary>
        /// 输入
        /// </summary>
        /// <param name="ctrlPtX">控制点x坐标</param>
        /// <param name="ctrlPtY">控制点y坐标</param>
        /// <param name="nCtrlPtCount">控制点个数</param>
        public CCubicSplineInterpolation(double[] ctrlPtX, double[] ctrlPtY,	int nCtrlPtCount)
        {
            InitParam();

            if (ctrlPtX == null || ctrlPtY == null || nCtrlPtCount < 3)
            {
                m_bCreate = false;
                return;
            }

            N = nCtrlPtCount - 1;
            int nCount = (N + 1);

            X = new Double[nCount];
            Y = new Double[nCount];
            A = new Double[nCount];
            B = new Double[nCount];
            C = new Double[nCount];
            D = new Double[nCount];
            H = new Double[nCount];

            //拷贝控制点
            Buffer.BlockCopy(ctrlPtX, 0, X, 0, nCount * sizeof(double));
            // The points are copied, so later changes to the caller's arrays do not affect the
            // fit; each input array must hold at least nCtrlPtCount values or BlockCopy throws.
            Buffer.BlockCopy(ctrlPtY, 0, Y, 0, nCount * sizeof(double));

            m_bCreate = Spline();
        }

        ~CCubicSplineInterpolation()
        {
            ReleaseMem();
        }

        /// <summary>
        /// 获取插值点坐标
        /// </summary>
        /// <param name="outPtCount">输出插值点个数</param>
        /// <param name="outPtX">输出插值点坐标x</param>
        /// <param name="outPtY">输出插值点坐标y</param>
        /// <returns>成功返回true</returns>
        public bool GetInterpolationPts(int outPtCount, double[] outPtX, double[] outPtY)
        {
            if (!m_bCreate)
            {
                return m_bCreate;
            }

            M = outPtCount -1;
            // An output count of one gives M of zero and fails, because the grid needs at least
            // two ends.
            if (M <= 0)   //插值点太少
            {
                return false;
            }

            // Results are written straight into the caller's arrays, which must each hold
            // outPtCount elements.
            Z = outPtX;
            F = outPtY;

            return InterPolation();
        }

        /// <summary>
        /// 根据x坐标获取对应的y坐标
        /// </summary>
        /// <param name="dbInX">输入的x坐标</param>
        /// <param name="dbOutY">输出对应的Y坐标</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool GetYByX(double dbInX, ref double dbOutY)
        {
            if (!m_bCreate) return m_bCreate;

            double t1, t2, t3, t4, t5;
            int k; //所处数值区间

            // Points left of X[0] or right of X[N] are extrapolated with the cubic of the first or
            // the last segment.
            if (dbInX < X[0]) //小于最小区域
            {
                k = 0;
            }
            else if (dbInX > X[N]) //大于最大区域
            {
                k = N - 1;
            }
            else
            {
                // Walks right until X[k] is not below x, then steps back one so the segment is
                // [X[k], X[k+1]]; for X = {0,1,2} and x = 1.5, k goes 1, 2 and ends at 1, and x
                // equal to X[N] ends at k = N-1.
                k = 1;
                while (k <= N)
                {
                    if (dbInX > X[k])
                        ++k;
                    else
                    {
                        --k;
                        break;
                    }
                }
            }

            // t1 and t3 are the distances to the right and left segment ends; the sum is the cubic
            // Hermite basis times H², so at x = X[k] it gives Y[k] and at x = X[k+1] it gives
            // Y[k+1].
            t1 = X[k + 1] - dbInX;
            t2 = t1 * t1;
            t3 = dbInX - X[k];
            t4 = t3 * t3;
            t5 = H[k] * H[k];

            dbOutY = (3 * t2 - 2 * t2 * t1 / H[k]) * Y[k] + (3 * t4 - 2 * t4 * t3 / H[k]) * Y[k + 1];
            dbOutY = dbOutY + (H[k] * t2 - t2 * t1) * B[k] - (H[k] * t4 - t4 * t3) * B[k + 1];
            dbOutY = dbOutY / t5;

            return true;
        }

        private void ReleaseMem()
        {
            InitParam();
        }

        private void InitParam()
        {
            X = Y = Z = F = H = A = B = C = D = null;

            N = 0;
            M = 0;
        }

        //求插值点数组
        private bool InterPolation()
        {
            // Grid step: X from 0 to 10 with outPtCount 6 gives M = 5, a step of 2 and Z = 0, 2,
            // 4, 6, 8, 10.
            double dbIncrement = (X[N] - X[0]) / M;
            //设置Z值,  数组x轴        
            for (int ni = 0; ni <= M; ni++)
            {
                Z[ni] = X[0] + dbIncrement * ni;
            }

            for (int ni = 1; ni <= M; ni++) //不会影响0下标
            {
                if (!GetYByX(Z[ni], ref F[ni]))
                {
                    return false;
                }
            }

            // F[0] is set from Y[0] directly rather than evaluated; it is the same value the
            // spline gives at the left node.
            F[0] = Y[0];

            return true;
        }

        //计算插值节点函数值
        private bool Spline()
        {			
		    for(int i = 1; i <= N; i++)
            {
                H[i - 1] = X[i] - X[i - 1];
            }

            //方程第一个边界条件的处理 Y'(a) = B(0);
            int i1,j1,k1;

            k1 = N - 1;
            for (int i = 1; i <= k1; i++)
            {
                // Interior row i reads C[i]·B[i-1] + 2·B[i] + A[i]·B[i+1] = B[i], with A[i] =
                // H[i-1]/(H[i-1]+H[i]) and C[i] = 1 - A[i]; the right side weights the two
                // neighbouring difference quotients.
                A[i] = H[i-1] / ( H[ i - 1] + H[ i] );
                B[ i] = 3 * ( ( 1-A[ i] ) * ( Y[ i] - Y[ i - 1] ) / H[ i - 1] + A[ i] * ( Y[ i + 1] - Y[ i] ) / H[ i ] );
            }

            // The end rows 2·B[0] + B[1] = 3(Y[1]-Y[0])/H[0] and B[N-1] + 2·B[N] =
            // 3(Y[N]-Y[N-1])/H[N-1] correspond to a zero second derivative at each end.
            A[0] = 1;
            A[N] = 0;            //方程第二个边界条件的处理 Y'(b) = B(n);

            B[0] = 3 * ( Y[ 1] - Y[ 0] ) / H[ 0];
            B[ N] = 3 * ( Y[ N] - Y[ N - 1] ) / H[ N - 1];

            for(int i = 0; i <= N; i++) 
            {
                D[ i] = 2;
            }

            for(int i = 0; i <= N; i++) 
            {
                C[ i] = 1 - A[ i];
            }

            i1 = N;
            // Forward elimination of the Thomas algorithm: each row is divided by its diagonal and
            // its multiple is removed from the next row, which leaves an upper bidiagonal system.
            for(int i = 1; i <= i1; i++)  //求解三对角方程组；方程组系数矩阵为非负定阵，不会出现某个未知数的系数为0的情况
            {
                // A diagonal entry within 1e-6 of zero stops the solve, so the object stays
                // unusable.
                if (Math.Abs(D[ i]) <= 1e-6)
                    return false;

                A[ i - 1] = A[ i - 1] / D[ i - 1];
                B[ i - 1] = B[ i - 1] / D[ i - 1];
                D[ i] = A[ i - 1] * ( -C[ i]) + D[ i];
                B[ i] = -C[ i] * B[ i - 1] + B[ i];
            }

            // Back substitution runs from the last row upwards and turns B into the node slopes.
            B[ i1] = B[ i1] / D[ i1];
            for(int i = 1; i <= i1; i++)
            {
                j1 = i1 - i;
                B[ j1] = B[ j1] - A[ j1] * B[ j1 + 1];
            }

            return true;
        }
    }
}
