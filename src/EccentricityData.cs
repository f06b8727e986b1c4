/*
 * Holds one row of the eccentricity table: a depth, a Number, the eccentricity, three diameters
 * and a validity flag. EccentricityStaff plots a row only when IsVaild is true, and matches a row
 * to its selection by comparing Number with SelectedIndex.
 */
namespace GarroRa
{
    /// <summary>
    ///     偏心度数据结构 
    /// </summary>
    public class EccentricityData
    {
        /// <summary>
        /// Sets every numeric field to zero; IsVaild keeps the bool default of false, so a row
        /// built this way is skipped when drawing.
        /// </summary>
        public EccentricityData(){
            _deepvalue = 0;
            _number = 0;
            _eccentricity = 0;
            _diameter = 0.0f;
            _diameterX = 0.0f;
            _diameterY = 0.0f;
        }
        /// <summary>
        /// DiameterX and DiameterY are not set here and stay 0.
        /// </summary>
        public EccentricityData(bool _valid,int nnum, float fdeep, float feccentricity = 0, float fdimeter=0 )
        {
            _isvaild = _valid;
            _number = nnum;
            _deepvalue = fdeep;
            _eccentricity = feccentricity;
            _diameter = fdimeter;
        }
        /// <summary>深度值</summary>
        private float _deepvalue;
        /// <summary>深度值</summary>
        public float DeepValue
        {
            // Absolute depth of the row; the curve places a row by its depth minus the depth of
            // the first exported row.
            get { return _deepvalue; }
            set { _deepvalue = value; }
        }
        //数量
        private int _number;
        /// <summary>
        /// Used as the row's key: clicking the curve sets SelectedIndex to this value, and the
        /// marker is drawn for the first row whose Number equals SelectedIndex.
        /// </summary>
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }
        /// <summary>偏心度大小</summary>
        private float _eccentricity;
        /// <summary>偏心度大小</summary>
        public float Eccentricity
        {
            get { return _eccentricity; }
            set { _eccentricity = value; }
        }
        /// <summary>直径</summary>
        private float _diameter;
        /// <summary>直径</summary>
        public float Diameter
        {
            get { return _diameter; }
            set { _diameter = value; }
        }
        /// <summary>DataFrame设备接口发送，1有数据，0无数据</summary>
        private bool _isvaild;
        /// <summary>DataFrame设备接口发送，1有数据，0无数据</summary>
        public bool IsVaild
        {
            // Rows with false here are left out of the plotted curve but can still be found by a
            // click or by the selection.
            get { return _isvaild; }
            set { _isvaild = value; }
        }
        /// <summary>X直径 </summary>
        private float _diameterX;
        /// <summary>X直径 </summary>
        public float DiameterX
        {
            get { return _diameterX; }
            set { _diameterX = value; }
        }
        /// <summary>Y直径 </summary>
        private float _diameterY;
        /// <summary>Y直径 </summary>
        public float DiameterY
        {
            get { return _diameterY; }
            set { _diameterY = value; }
        }       
    };
}
