/*
 * Dependency-property metadata that adds a RefreshStaffMetadataOptions value to
 * FrameworkPropertyMetadata and passes the default value and the optional change callback on to
 * the base class.
 */
using System.Windows;

namespace GarroRa
{
    internal class CRefreshStaffMetadata : FrameworkPropertyMetadata
    {
        /// <summary>
        /// Set only by the constructors and read through Options; the parameterless constructor
        /// leaves it at its default.
        /// </summary>
        RefreshStaffMetadataOptions _options;

        public CRefreshStaffMetadata()
        {
        }

        public CRefreshStaffMetadata(object defaultValue,
          RefreshStaffMetadataOptions options)
            : base(defaultValue)
        {
            _options = options;
        }

        public CRefreshStaffMetadata(object defaultValue,
          RefreshStaffMetadataOptions options,
          PropertyChangedCallback propertyChangedCallback)
            : base(defaultValue, propertyChangedCallback)
        {
            _options = options;
        }
        public RefreshStaffMetadataOptions Options
        {
            get { return _options; }
        }
    }
}
