/*
 * Holds one region's settings for the region editors' property grids, where the grid writes Name
 * and RegionType through their setters and the owner's delegates decide whether a change goes
 * through. The three constructors chain, so each one sets the active flag, sensitivity 80 and
 * threshold 20. Only the longest one wires the region-type check and the name supplier. Without
 * them, any type change is accepted and an empty name keeps the old one. Refusals are shown in a
 * message box, not thrown.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DxPlay
{
    /// <summary>
    /// Properties of one drawn region, shown in the region editors' property grids. Name and
    /// RegionType changes are checked through the delegates the owner hands in; a refused change
    /// keeps the old value.
    /// </summary>
    public class RegionProperties
    {
        public delegate bool CheckDuplicate(string name);
        public delegate bool CheckRegionTypeValidation(VideoRegionType regionType);
        public delegate string GetRegionName();

        private CheckDuplicate m_checkDuplicate;
        private CheckRegionTypeValidation m_checkRegionTypeValidation;
        private GetRegionName m_getRegionName;
        /// <summary>
        /// Starts empty rather than null, because the Name setter calls ToUpper on it.
        /// </summary>
        private string m_name = "";
        private VideoRegionType m_regionType = VideoRegionType.Inclusion;

        /// <summary>
        /// A new region is active, with the sensitivity and threshold that Restore Values sets.
        /// </summary>
        public RegionProperties(CheckDuplicate checkDuplicate)
        {
            m_checkDuplicate = checkDuplicate;
            IsActive = true;
            Sensitivity = 80;
            Threshold = 20;
        }

        public RegionProperties(string name, CheckDuplicate checkDuplicate)
            : this(checkDuplicate)
        {
            m_name = name;
        }

        public RegionProperties(string name, CheckDuplicate checkDuplicate, CheckRegionTypeValidation checkRegionTypeValidation, VideoRegionType regionType, int index, GetRegionName getRegionName)
            : this(name, checkDuplicate)
        {
            m_checkRegionTypeValidation = checkRegionTypeValidation;
            m_regionType = regionType;
            m_getRegionName = getRegionName;
            Index = index;
        }

        /// <summary>
        /// An empty name takes the owner's next free region name; a name that another region
        /// already has (ignoring case) is refused.
        /// </summary>
        [Browsable(true)]
        public string Name
        {
            get { return m_name; }
            set
            {
                // Null becomes empty and surrounding spaces are dropped, so "  Zone " is stored as
                // "Zone".
                string name = (value ?? "").Trim();
                if (name.Length == 0 && m_getRegionName != null)
                {
                    name = m_getRegionName();
                }
                // An empty result keeps the current name. A name that differs from the current one
                // only in case, such as "zone" for "Zone", is stored as typed without calling the
                // duplicate check.
                if (name.Length == 0 || name.ToUpper() == m_name.ToUpper())
                {
                    m_name = name.Length == 0 ? m_name : name;
                    return;
                }
                if (m_checkDuplicate != null && m_checkDuplicate(name))
                {
                    MessageBox.Show("A region named \"" + name + "\" already exists.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                m_name = name;
            }
        }

        [DisplayName("Region Type")]
        public VideoRegionType RegionType
        {
            get { return m_regionType; }
            set
            {
                // Setting the type the region already has is accepted without asking the
                // validator. A change to another type is refused only when a validator exists and
                // returns false.
                if (value != m_regionType && m_checkRegionTypeValidation != null && !m_checkRegionTypeValidation(value))
                {
                    MessageBox.Show("No more " + value + " regions are allowed.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                m_regionType = value;
            }
        }

        [ReadOnly(false), Browsable(true)]
        public bool IsActive { get; set; }

        [Browsable(false)]
        public int Sensitivity { get; set; }

        [Browsable(false)]
        public int Threshold { get; set; }

        [Browsable(false)]
        public int previousThresholdValue { get; set; }

        [Browsable(false)]
        public bool IsThresholdTrackbarChanged { get; set; }

        [Browsable(false)]
        public Point Location { get; set; }

        [Browsable(false)]
        public int Index { get; set; }

        [Browsable(false)]
        public RegionColor Color { get; set; }
    }
}
