using System.ComponentModel;

namespace DxPlay
{
    /// <summary>
    /// What the privacy-region property grid edits: the colour of all regions, and the enable
    /// state of the region selected by name. Each change is handed to the owner's delegate.
    /// </summary>
    public class PrivacyRegionProperties
    {
        public delegate void ChangeRegionColor(RegionColor regionColor);
        public delegate void RegionChange(string regionName);
        public delegate void IsEnableChange(bool isEnable, string regionName);
        public delegate bool CheckDuplicate(string name);

        private ChangeRegionColor m_changeRegionColor;
        private RegionChange m_regionChange;
        private IsEnableChange m_isEnableChange;
        private CheckDuplicate m_checkDuplicate;
        private RegionColor m_regionColor;
        private string m_currentRegion;
        private bool m_isActive;

        public PrivacyRegionProperties(RegionColor regionColor, string currentRegion, ChangeRegionColor changeRegionColor, RegionChange regionChange, IsEnableChange isEnableChange, CheckDuplicate checkDuplicate)
        {
            m_regionColor = regionColor;
            m_currentRegion = currentRegion;
            m_changeRegionColor = changeRegionColor;
            m_regionChange = regionChange;
            m_isEnableChange = isEnableChange;
            m_checkDuplicate = checkDuplicate;
        }

        /// <summary>
        /// Selecting a region by name selects it on the video; only an existing region's name is
        /// taken.
        /// </summary>
        [DisplayName("Current Region")]
        public string CurrentRegion
        {
            get { return m_currentRegion; }
            set
            {
                m_currentRegion = value;
                if (value != null && m_checkDuplicate(value))
                {
                    m_regionChange(value);
                }
            }
        }

        [ReadOnly(false)]
        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                m_isActive = value;
                if (m_currentRegion != null)
                {
                    m_isEnableChange(value, m_currentRegion);
                }
            }
        }

        [Browsable(false)]
        public RegionColor RegionColors
        {
            get { return m_regionColor; }
            set
            {
                m_regionColor = value;
                m_changeRegionColor(value);
            }
        }
    }
}
