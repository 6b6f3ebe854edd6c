using System.ComponentModel;

namespace DxPlay
{
    /// <summary>
    /// The snap grid of a region editor: its resolution and whether it is drawn. Each change is
    /// handed to the owner's delegate.
    /// </summary>
    public class DrawingProperties
    {
        public delegate void ChangeResolution();
        public delegate void DrawSnapGrid();

        private ChangeResolution m_changeResolution;
        private DrawSnapGrid m_drawSnapGrid;
        private Resolutions m_resolution;
        private bool m_drawGrid;

        public DrawingProperties(Resolutions resolution, ChangeResolution changeResolution, DrawSnapGrid drawSnapGrid)
        {
            m_resolution = resolution;
            m_changeResolution = changeResolution;
            m_drawSnapGrid = drawSnapGrid;
        }

        public Resolutions Resolution
        {
            get { return m_resolution; }
            set
            {
                m_resolution = value;
                m_changeResolution();
            }
        }

        [DisplayName("Draw Grid")]
        public bool DrawGrid
        {
            get { return m_drawGrid; }
            set
            {
                m_drawGrid = value;
                m_drawSnapGrid();
            }
        }
    }
}
